namespace Unosquare.FFME
{
    using System.Windows;

    /// <summary>
    /// Abstract class having control over module's appearance or perform animation.
    /// </summary>
    public abstract class ApperanceManager
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApperanceManager"/> class.
        /// </summary>
        public ApperanceManager()
        {
        }

        /// <summary>
        /// Called when [module attached].
        /// </summary>
        /// <param name="module">The module.</param>
        public virtual void OnModuleAttached(IApperanceModule module)
        {
            // Subscribes the overridable handler, so a derived manager only overrides
            // OnIsVisibleChanged to react. A module attached twice is subscribed twice and gets
            // the handler called twice per change.
            module.IsVisibleChanged += OnIsVisibleChanged;
        }

        /// <summary>
        /// Called when [module detached].
        /// </summary>
        /// <param name="module">The module.</param>
        public virtual void OnModuleDetached(IApperanceModule module)
        {
            // Removes one subscription made by OnModuleAttached. Overrides should call the base
            // method so the module stops holding a reference to this manager.
            module.IsVisibleChanged -= OnIsVisibleChanged;
        }

        /// <summary>
        /// Called when Element IsVisible Changed.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <param name="visibility">The visibility proprety.</param>
        public virtual void OnIsVisibleChanged(object module, DependencyPropertyChangedEventArgs visibility)
        {
        }
    }
}
