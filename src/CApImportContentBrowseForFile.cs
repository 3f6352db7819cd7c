using System.Windows.Forms;

namespace SolroTor
{
    public class CApImportContentBrowseForFile
    {
        private OpenFileDialog m_openFileDialog;
    
        public CApImportContentBrowseForFile()
	    {
		    m_openFileDialog = new OpenFileDialog();
	    }

        public string BrowseForFile( string strTitle )
        {
         // Filter of File Selection ComboBox
	        m_openFileDialog.Filter = "XML Files (*.xml)|*.xml";

         // Define title of Browse-Dialog,
	        m_openFileDialog.Title = strTitle;

         // Start Browse-Dialog, and waiting for response
	        if( m_openFileDialog.ShowDialog() != DialogResult.OK )
	            return string.Empty;
    		
	        // Return the selected file name
	        return m_openFileDialog.FileName;
        }

        ~CApImportContentBrowseForFile()
	    {
		   m_openFileDialog.Dispose();
	    }	
    }

}
