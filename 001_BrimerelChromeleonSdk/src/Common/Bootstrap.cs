namespace Brimerel.Chromeleon.Sdk.Common
{
  using Autofac;
  using Brimerel.Chromeleon.Sdk.Data;
  using Brimerel.Chromeleon.Sdk.Interfaces.Data;
  using Brimerel.Chromeleon.Sdk.Interfaces.Licensing;
  using Brimerel.Chromeleon.Sdk.Interfaces.Types;
  using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;
  using Brimerel.Chromeleon.Sdk.Interfaces.Utilities;
  using Brimerel.Chromeleon.Sdk.Licensing;
  using Brimerel.Chromeleon.Sdk.Types;

  /// <summary>
  /// Builds the SDK's service registrations. CmSdkScope finds this type by name and calls
  /// PrepareService when the first service is resolved.
  /// </summary>
  internal static class Bootstrap
  {
    #region Methods

    /// <summary>
    /// The setup may be null; when given, its registration action runs before the SDK's own
    /// registrations.
    /// </summary>
    public static ContainerBuilder PrepareService(CmServiceSetup cmServiceSetup)
    {
      var builder = new ContainerBuilder();

      if (cmServiceSetup != null)
      {
        cmServiceSetup.CmServiceRegistration(new ServiceResolver.ServiceRegistration(builder));
      }

      builder.RegisterType<Instruments.InstrumentAccess>().As<Interfaces.Instruments.IInstrumentAccess>().SingleInstance();
      builder.RegisterType<TypeFactory>().As<ITypeFactory>().SingleInstance();
      builder.RegisterType<UnitConverter>().As<IUnitConverter>().SingleInstance();
      builder.RegisterType<UserManagement.Logon>().As<ILogon>().SingleInstance();
      builder.RegisterType<LicenseClient>().As<ILicenseClient>().SingleInstance();
      builder.RegisterType<ItemFactory>().As<IItemFactory>().InstancePerLifetimeScope();
      builder.RegisterType<ImplementationHelper>().As<IImplementationHelper>().SingleInstance();
      builder.RegisterType<ImportEngine>().As<IImportEngine>().SingleInstance();
      builder.RegisterType<ExportEngine>().As<IExportEngine>().SingleInstance();
      builder.RegisterType<UserInterface.UserInterfaceFactory>().As<Interfaces.UserInterface.IUserInterfaceFactory>().InstancePerLifetimeScope();

      return builder;
    }

    #endregion
  }
}
