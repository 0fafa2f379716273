/*
 * Dialog contract for one- and two-button messages and for a confirmation that carries a Task,
 * plus dismissing the current dialog.
 */
using System.Threading.Tasks;

namespace StudioMobile.Models
{
    public interface IShowDialog
    {
        void showSingleButtonDialog(string strTitle, string strMessage, string strButton);
        void showTwoButtonDialog(string strTitle, string strMessage, string strButton1, string strButton2);
        void showConfirmation(string strTitle, string strMessage, Task taskConfirmAction);
        void dismissDialog();
    }

}
