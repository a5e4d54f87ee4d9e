/*
 * Declares UI helpers tied to a main page by Configure: QR scanning, alerts and yes/no questions,
 * all awaitable.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrilaRo.UiServices
{
    public interface IUIServices
    {
        void Configure(Page mainPage);
        Task<string> ScanQRCode();
        Task ShowAlertDialog(string title, string body);
        Task<bool> ShowYesNoQuestion(string question);
    }
}
