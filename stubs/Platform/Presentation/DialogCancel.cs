// Stand-in for the platform's interaction framework (Pridavex.AppFoundation.Presentation): the hook a
// dialog gets when the user cancels it (a request of command type CANCEL); InteractionHost calls it.
namespace Pridavex.AppFoundation.Presentation
{
    public abstract partial class DialogPage
    {
        /// <summary>The dialog was cancelled.</summary>
        protected virtual void Dialog_Canceled() { }

        internal void CallDialogCanceled() { Dialog_Canceled(); }
    }
}
