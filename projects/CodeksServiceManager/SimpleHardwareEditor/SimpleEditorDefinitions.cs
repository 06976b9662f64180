using System.Linq;
using PelmeRia;

namespace CodeksServiceManager.SimpleHardwareEditor
{
    public class SimpleEditorDefinitions
    {
        


        public enum EditorState
        {
            Ready,
            Initializing, //Loading stuff in process
            UpdatingEdits, //Updating the editors will case the data grid's colors to toggle and then un-toggle from updating events and cause very spurious problems, so we ignore any change events while updaring the editors
            None // before the editor is first loaded
        }

        /// <summary>
        /// Values take implicit numbers in declaration order, so inserting one renumbers those
        /// after it; None is 0, the default.
        /// </summary>
        public enum AdminActions //Privileged actions
        {
            None,
            AddController,
            AddReader,
            AddUser,
            AddGroup,
            UpdateCommunication,
            UpdateController,
            UpdateReader,
            UpdateUser,
        }
                
        public SimpleEditorDefinitions()
        {

        }
    }
}
