/*
 * Backs the bottom toolbar: five commands each ask the machine proxy to switch the app to one
 * state, and each is enabled only while the proxy reports that this state change is allowed. The
 * proxy's answer can change without the toolbar knowing, so the enabled state of every command is
 * queried again whenever the connection, the page's visibility or the bend part changes.
 */
using BrilaRo.Models;
using Xamarin.Forms;

namespace BrilaRo.ViewModels
{
    public class BottomToolBarViewModel : BaseViewModel
    {
        #region Commands
        public Command GotoInfo { get; private set; }
        public Command GotoLoad { get; private set; }
        public Command GotoTools { get; private set; }
        public Command GotoSetup { get; private set; }
        public Command GotoProduction { get; private set; }
        #endregion

        public BottomToolBarViewModel()
            : base(AppState.AllExceptPairing)
        {
            GotoInfo = new Command(
                () => MachineProxy.RequestStateChange(AppState.Info),
                () => MachineProxy.CanChangeToState(AppState.Info));
            GotoLoad = new Command(
                () => MachineProxy.RequestStateChange(AppState.Load),
                () => MachineProxy.CanChangeToState(AppState.Load));
            GotoSetup = new Command(
                () => MachineProxy.RequestStateChange(AppState.Setup),
                () => MachineProxy.CanChangeToState(AppState.Setup));
            GotoProduction = new Command(
                () => MachineProxy.RequestStateChange(AppState.Production),
                () => MachineProxy.CanChangeToState(AppState.Production));
            GotoTools = new Command(
                () => MachineProxy.RequestStateChange(AppState.Tools),
                () => MachineProxy.CanChangeToState(AppState.Tools));
        }

        protected override void OnConnectionStateChanged()
        {
            CheckExecution();     
        }

        protected override void OnBecameVisible()
        {
            CheckExecution();
        }

        protected override void OnBendPartChanged()
        {
            CheckExecution();
        }

        /// <summary>
        /// Raises CanExecuteChanged on all five commands so bound buttons call CanChangeToState
        /// again; a command added to the toolbar must be listed here too, or its button keeps a
        /// stale enabled state.
        /// </summary>
        private void CheckExecution()
        {
            GotoInfo.ChangeCanExecute();
            GotoLoad.ChangeCanExecute();
            GotoTools.ChangeCanExecute();
            GotoSetup.ChangeCanExecute();
            GotoProduction.ChangeCanExecute();
        }
    }
}
