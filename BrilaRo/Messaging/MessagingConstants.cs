namespace BrilaRo.Messaging
{
    /// <summary>
    /// Message names for MessagingCenter. MachineProxy sends all of them as MachineProxy, except
    /// StateTransitionFailed, which a view model sends as BaseViewModel.
    /// </summary>
    public static class MessagingConstants
    {
        public const string AppStateChanged = "AppStateChanged";
        public const string ConnectionStateChanged = "ConnectionStateChanged";
        public const string MachineFeatureStateChanged = "MachineFeatureStateChanged";
        public const string BendPartChanged = "BendPartChanged";
        public const string AvailableBendPartsChanged = "AvailableBendPartsChanged";
        public const string FavoritesChanged = "FavoritesChanged";
        public const string BendProcessStepChanged = "BendProcessStepChanged";
        public const string LanguageChanged = "LanguageChanged";
        public const string PairingKeyRevoked = "PairingKeyRevoked";
        public const string StateTransitionFailed = "StateTransitionFailed";
    }
}
