/*
 * Abstract dialog page base that holds a mode of Add, Edit or View and lets subclasses append
 * messages to the root data object's message list.
 */
using System;

namespace ServiceDesk.Common.Dialogs
{
    using Pridavex.AppFoundation.Presentation;
    using Pridavex.Model.Interaction;

    public abstract class AddEditDialog : DialogPage
    {
        #region Enumerations
        public enum AddEditMode
        {
            Add = 0,
            Edit = 1,
            View = 2
        }
        #endregion

        #region properties
        /// <summary>
        /// Defaults to Add, the enum's zero value, until a subclass sets it.
        /// </summary>
        protected AddEditMode Mode { get; set; }
        #endregion

        #region methods
        /// <summary>
        /// Adds the dialog message.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        /// <param name="msgType">Type of the MSG.</param>
        protected void AddDialogMessage(string msg, KS_MESSAGE_TYPES msgType)
        {
            // The image key is the message type's name as text.
            DataObjectMessage message = new DataObjectMessage() { image = msgType.ToString(), type = msgType, text = msg };

            this.RootDataObject.DataObjectMessages.Add(message);
        }
        #endregion
    }
}
