using BrilaRo.DataManager;
using BrilaRo.GatewayClient;
using BrilaRo.GatewayClient.HttpRequestExecutor;
using BrilaRo.GatewayClient.TcpClient;
using BrilaRo.Localization;
using BrilaRo.MachineProxy;
using BrilaRo.Models;
using BrilaRo.UiServices;
using BrilaRo.Views;
using Xamarin.Forms;

namespace BrilaRo
{
    /// <summary>
    /// The app's start: registers the services, shows the main page and asks for pairing.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            DependencyService.Register<Translator>();
            DependencyService.Register<IDataManager, DataManager.DataManager>();
            DependencyService.Register<IHttpRequestExecutor, ModernHttpRequestExecutor>();
            DependencyService.Register<IGatewayApiClient, GatewayApiClientV1>();
            DependencyService.Register<ITcpClientFactory, SocketTcpClientFactory>();
            DependencyService.Register<IMachineProxy, MachineProxy.MachineProxy>();
            DependencyService.Register<IUIServices, UIServices>();

            // UIServices pushes the scanner page on this navigation page.
            MainPage = new NavigationPage(new MainPage());
            DependencyService.Get<IUIServices>().Configure(MainPage);
            DependencyService.Get<IMachineProxy>().RequestStateChange(AppState.Pairing);
        }
    }
}
