namespace SellaRo.Assets.Scripts.Client.Common.App42Cloud
{
    /// <summary>
    /// A pending App42 request as the game polls it. Callers hold App42CallbackItemBase, which
    /// has the Finished/Success pair and ForceQuit, so nothing is reached through this interface.
    /// </summary>
    public interface IMyApp42Callback
    {
    }
}
