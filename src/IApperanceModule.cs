namespace Unosquare.FFME
{
    using System.Runtime.CompilerServices;
    using System.Windows;

    /// <summary>
    /// Interface for elements on the View which player and the ApperanceManager can deal with dynamically.
    /// </summary>
    public interface IApperanceModule
    {
        /// <summary>
        /// Occurs when [is visible changed].
        /// </summary>
        event DependencyPropertyChangedEventHandler IsVisibleChanged;

        /// <summary>
        /// Sets the visibility.
        /// </summary>
        /// <param name="visibility">The visibility.</param>
        void SetVisibility(Visibility visibility);

        /// <summary>
        /// Attaches the specified module.
        /// </summary>
        /// <param name="module">The module.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Attach(IApperanceModule module)
        {
            // Removing first keeps a module from being registered twice when Attach is called on a
            // module that is already attached.
            Detach(module);
            // Adds without removing first, so calling this on a module that is already attached
            // can register it twice. Use Attach unless the module is known to be detached.
            AttachUnsave(module);
        }

        /// <summary>
        /// Attaches the unsave.
        /// </summary>
        /// <param name="module">The module.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AttachUnsave(IApperanceModule module)
        {
            MediaManager.AddModule(module);
        }

        /// <summary>
        /// Detaches the specified module.
        /// </summary>
        /// <param name="module">The module.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Detach(IApperanceModule module)
        {
            // Used by Attach before it re-adds the module, and on its own when a module leaves the
            // player.
            MediaManager.RemoveModule(module);
        }
    }
}
