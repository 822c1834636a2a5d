namespace MaintServDesk
{
    using Pridavex.Application;

    /// <summary>
    /// Common base of the policy dialogs.
    /// </summary>
    public class PoliciesBase : ApplicationBase
    {
        /// <summary>
        /// Creates the dialog from the given dialog file.
        /// </summary>
        /// <param name="dialogFileName">The dialog file name.</param>
        protected PoliciesBase(string dialogFileName)
            : base(dialogFileName)
        {
        }
    }
}
