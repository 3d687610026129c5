/*
 * Singleton menu that puts a title and message on whichever labels are assigned, then activates
 * its object.
 */
using UnityEngine;

namespace Cydalor.Core.UI
{
    public class MessageMenu : SingletonBehaviour<MessageMenu>
    {
        public tk2dTextMesh titleLabel;
        public tk2dTextMesh messageLabel;

        public void ShowMessage(string title, string message)
        {
            // Unassigned labels are skipped, so a menu with only a message label still shows.
            if (titleLabel != null)
            {
                titleLabel.text = title;
            }

            if (messageLabel != null)
            {
                messageLabel.text = message;
            }

            gameObject.SetActive(true);
        }
    }
}
