/*
 * Builds lines for a status log. When a value is present, the name is left-aligned in a
 * 50-character column before ": value"; header items are banner lines of '=' around a name.
 */
namespace Brimerel.Bootstrapper.Interfaces
{
    public class BurnStatusLogItem
    {
        public string Name { get; private set; }
        public object Value { get; private set; }

        public BurnStatusLogItem(string name, object value = null)
        {
            Name = string.IsNullOrWhiteSpace(name) ? string.Empty : name;
            Value = value;
        }

        public static BurnStatusLogItem CreateHeaderItem(string name)
        {
            return new BurnStatusLogItem(FormatHeaderItem(name));
        }

        private static string FormatHeaderItem(string name)
        {
            // For "Setup" this gives "==== Setup" (10 characters), then a space and 53 '=' pad the
            // header to 64 characters; names reaching 63 characters stay unpadded.
            name = string.Format("{0} {1}", new string('=', 4), name);
            if (name.Length < 63)
                return string.Format("{0} {1}", name, new string('=', (63 - name.Length)));
            else
                return name;
        }

        public override string ToString()
        {
            if (Value != null)
                return string.Format("{0,-50}: {1}", Name, Value);
            return Name;
        }
    }
}
