/*
 * Declares read-write header and footer text for the left, centre and right positions of a page.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces
{
    public interface IPageSetup
    {
        string CenterHeader { get; set; }
        string CenterFooter { get; set; }
        string LeftHeader { get; set; }
        string LeftFooter { get; set; }
        string RightHeader { get; set; }
        string RightFooter { get; set; }
    }
}
