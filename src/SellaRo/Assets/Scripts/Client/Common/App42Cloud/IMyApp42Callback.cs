namespace SellaRo.Assets.Scripts.Client.Common.App42Cloud
{
    /// <summary>
    /// A pending App42 request as the game polls it: whether its answer came, whether it
    /// succeeded, and a way to drop an answer that is no longer wanted.
    /// </summary>
    public interface IMyApp42Callback
    {
        bool Finished { get; set; }
        bool Success { get; set; }

        /// <summary>
        /// The answer, when it comes, is dropped without calling any handler.
        /// </summary>
        void ForceQuit();
    }
}
