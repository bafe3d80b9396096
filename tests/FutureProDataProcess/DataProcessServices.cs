using Jalsavan.Sdk;

namespace FutureProDataProcess
{
    /// <summary>
    /// The services this data process serves: its own registrations first, then the program's
    /// data-process registry (AppService's, as Product.Data's DataProcessMessageHub serves it), so trade
    /// login, trade callers and the trade data centre are Product.Data's own classes.
    /// </summary>
    public class DataProcessServices : IServiceProvider
    {
        private readonly IServiceProvider _own;

        public DataProcessServices(IServiceProvider own) => _own = own;

        public object GetService(Type serviceType) => _own.GetService(serviceType) ?? AppService.ServiceProvider.GetService(serviceType);
    }
}
