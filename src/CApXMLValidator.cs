using System;
using System.Xml;
using System.Xml.Schema;
using System.Resources;
using System.Reflection;


namespace SolroTor
{
    /// <summary>
    /// Class to perform XSD validation on the configuration xml file
    /// </summary>
    class CApXMLValidator
    {
        /// <summary>
        /// m_errorsCount counts the number of errors occurs when validating configuration xml file 
        /// </summary>
        private int m_errorsCount;
        /// <summary>
        /// m_errorMessage holds all errors occured in Validation
        /// </summary>
        private string m_errorMessage = "";
        /// <summary>
        /// m_xsdPath holds the path for configuration xsd file  which we validate our configuration file
        /// </summary>
        private string m_xsdPath = "";

        /// <summary>
        /// Constructor
        /// </summary>
        public CApXMLValidator(string strXSDPath)
        {
            m_xsdPath = strXSDPath;
        }

        /// <summary>
        /// Validation event handler - when a validation event is raised, it appends
        /// the message and increments the errors counter.
        /// </summary>
        private void ValidationHandler(object sender, ValidationEventArgs args)
        {
            m_errorMessage += (args.Message + "\r\n");
            m_errorsCount++;
        }

        /// <summary>
        /// Function that validate xml file as an input parameter
        /// </summary>
        private bool Validate(string strXMLDoc)
        {

            XmlTextReader xtrSchemaReader = null;
            XmlSchemaCollection schemaCollection = null;
            XmlValidatingReader validatingXtrReader = null;

            System.Resources.ResourceManager resManager = new ResourceManager("SolroTor.SolroTorResources", System.Reflection.Assembly.GetExecutingAssembly());
            string strXSDPathAfterResManager = (string)resManager.GetObject(m_xsdPath);

            // Create the XmlSchemaCollection object.
            //try to open the xsd file schema
            xtrSchemaReader = new XmlTextReader(strXSDPathAfterResManager, XmlNodeType.Document, null);
            schemaCollection = new XmlSchemaCollection();
            schemaCollection.Add(null, xtrSchemaReader);

            //open the xml file to validate
            validatingXtrReader = new XmlValidatingReader(strXMLDoc, XmlNodeType.Document, null);
            validatingXtrReader.Schemas.Add(schemaCollection);

            // Set the validation event handler.
            validatingXtrReader.ValidationType = ValidationType.Schema;
            validatingXtrReader.ValidationEventHandler += new ValidationEventHandler(ValidationHandler);

            // Read XML data
            while (validatingXtrReader.Read())
            { }

            // Close the reader.
            validatingXtrReader.Close();

            if (m_errorsCount > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Function that check the xml configuration file 
        /// </summary>
        public bool CheckXML(string strXMLPath)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            try
            {
                xDoc.Load(strXMLPath); //load the configuration xml file
                string strXml = xDoc.OuterXml; // get it as a string
                return Validate(strXml);
            }
            catch (Exception e)
            {
                m_errorMessage = e.Message;
                return false;
            }

        }

        /// <summary>
        /// Function that returns the collected error messages
        /// </summary>
        public string GetErrorMessage()
        {
            return m_errorMessage;
        }
        /// <summary>
        /// Function that returnes the number of errors counted
        /// </summary>
        public int GetErrorsCount()
        {
            return m_errorsCount;
        }

    }
}
