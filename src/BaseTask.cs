/*
 * Checks a task name, makes sure the scripts directory exists, builds a DFTask and has it create
 * its script. Each failed check shows a message box and returns false before the script is
 * created. For auto-update tasks, the reboot flag and file lists are copied from this form, which
 * is cast to AutoTaskDlg. An existing script at the same path is deleted only after the user
 * confirms with OK.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using System.Text;

namespace LANDesk.ManagementSuite.Obvilix
{
    public class BaseTask : Form
    {
        public BaseTask()
        {
        }

        public bool CreateTaskFromName(EDeepFreezeTaskType eTaskType, string sTaskName)
        {
            string scriptsDir = Utilities.GetScriptsDir();

            if (sTaskName.Length == 0)
            {
                MessageBox.Show(ResourceMgr.GetString("empty_taskName"), ResourceMgr.GetString("error_dlg_title"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // The directory is created on demand. If creation throws for any reason, the path is
            // appended to the error text and no task is created.
            if (!System.IO.Directory.Exists(scriptsDir))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(scriptsDir);
                }
                catch
                {
                    MessageBox.Show(ResourceMgr.GetString("unable_to_create_dir") + scriptsDir, ResourceMgr.GetString("error_dlg_title"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            DFTask task = new DFTask(eTaskType, scriptsDir, sTaskName);

            if (eTaskType == EDeepFreezeTaskType.auto_update)
            {
                try
                {
                    // The cast throws if this form is not an AutoTaskDlg. Any exception in this
                    // block is caught, and creation goes on with the fields as far as they were
                    // copied.
                    AutoTaskDlg dlg = (AutoTaskDlg)(this);
                    task.m_bNoReboot = dlg.m_bNoReboot;

                    task.m_InstallFilesList.Clear();
                    // Every subitem's text is added. In WinForms the first subitem is the item's
                    // own text, so a row with two columns adds two entries.
                    foreach (ListViewItem li in dlg.m_InstallFilesListview.Items)
                    {
                        foreach (ListViewItem.ListViewSubItem item in li.SubItems)
                            task.m_InstallFilesList.Add(item.Text);
                    }
                    task.m_AdditionalFilesList.Clear();
                    foreach (string s in dlg.m_AdditionalFilesListbox.Items)
                        task.m_AdditionalFilesList.Add(s);
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }

            bool bDuplicate;
            if (!DFTask.TasknameIsValid(sTaskName, out bDuplicate))
            {
                // bDuplicate picks the message: the duplicate-name text, or the list of forbidden
                // characters.
                MessageBox.Show(bDuplicate
                    ? ResourceMgr.GetString("invalid_taskname__duplicate")
                    : "A task name cannot contain any of the following characters: \\/:*?><\"|",
                    ResourceMgr.GetString("error_dlg_title"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            string scriptFilepath = task.GetScriptFilepath();

            // Check if a file  with the same name already exists
            if(System.IO.File.Exists(scriptFilepath))
            {
                DialogResult edrDialogResult = MessageBox.Show(ResourceMgr.GetString("task_already_exists"), ResourceMgr.GetString("error_dlg_title"),
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                // Cancel stops creation and keeps the old script. OK deletes it so CreateTask
                // starts from no file at that path.
                if(edrDialogResult == DialogResult.Cancel)
                {
                    return false;
                }
                else
                {
                    System.IO.File.Delete(scriptFilepath);
                }
            }

            // Create the task
            return task.CreateTask();
        }
    }
}
