using System.Windows.Forms;

namespace GarveNex.Utils
{
    //# MessagePopup

    public static class MessagePopup
    {
        #region ShowMessage

        /// <summary>
        /// To show the message box as Information.
        /// </summary>
        /// <param name="message">message</param>
        public static void ShowMessage(string message)
        {
            // All of these helpers are modal and block the calling thread until the user closes
            // the box.
            MessageBox.Show(message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        #endregion

        #region ShowError

        /// <summary>
        /// To show the message box as Error.
        /// </summary>
        /// <param name="message">message</param>
        public static void ShowError(string message)
        {
            MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion

        #region ShowWarning

        /// <summary>
        /// To show the message box as Warning.
        /// </summary>
        /// <param name="message">message</param>
        public static void ShowWarning(string message)
        {
            MessageBox.Show(message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        #endregion

        #region AskConfirmation

        /// <summary>
        /// To show the message box as Question.
        /// </summary>
        /// <param name="message">message</param>
        public static bool AskConfirmation(string message)
        {
            // Closing the box any way other than OK, including Escape, counts as a refusal.
            if (MessageBox.Show(message, "Question", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
