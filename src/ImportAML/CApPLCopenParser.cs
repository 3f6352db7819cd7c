/*
 * Reads a PLCopen XML document and turns each pou whose pouType is functionBlock into a CApLBData
 * object. Load(string) opens the file and hands the stream to Load(Stream), which resets the
 * result list, binds the prefix fb to the root namespace and, per block, fills entries, exits,
 * parameters and constants through PopulateDataVariable and reads the body. For Structured Text
 * bodies, ParseExpression strips comments, rejects unsupported keywords and operators through
 * ValidateExpression, and splits the text into target and expression pairs. The namespace manager
 * is kept in a field, so PopulateDataVariable only works during Load.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Linq;

namespace SolroTor.ImportAML
{
    class CApPLCopenParser
    {
        /// <summary>
        /// Result of the last Load; reset to true at the start of each Load and set false only when
        /// an XmlException is caught.
        /// </summary>
        private bool retVal = true;
        /// <summary>
        /// Null until the first Load, so LBList must not be read before then; each Load replaces it
        /// with a new list.
        /// </summary>
        private List<CApLBData> lbList;
        // Getters
        public IList<CApLBData> LBList { get { return lbList.AsReadOnly(); } }
        /// <summary>
        /// Message of the last caught XmlException; a later successful Load does not clear it.
        /// </summary>
        private string errorMessage;
        public string ErrorMessage { get { return errorMessage; } }

        /// <summary>
        /// Set by Load(Stream) and used by every XPath query, including those in
        /// PopulateDataVariable.
        /// </summary>
        private XmlNamespaceManager nsmgr;
        public CApPLCopenParser()
        {
        }

        /// <summary>
        /// FileMode.Open needs an existing file, so a missing file throws from the constructor
        /// before any parsing; the finally closes the stream whether parsing returns or throws.
        /// </summary>
        public bool Load(string xmlFilePath)
        {
            // ParseLBFunctionBlocks(lbType=FB|Function Block|Function)
            FileStream fStream = new FileStream(xmlFilePath, FileMode.Open);
            bool bRetVal;
            try
            {
                bRetVal = this.Load(fStream);
            }
            finally
            {
                fStream.Close();
            }
            return bRetVal;
        }

        /// <summary>
        /// Only an XmlException is caught and turned into false with ErrorMessage set; other
        /// exceptions, such as from a missing name attribute, propagate. Blocks added to the list
        /// before an exception stay in it.
        /// </summary>
        public bool Load(Stream xmlStream)
        {
            // ParseLBFunctionBlocks(lbType=FB|Function Block|Function)
            retVal = true;
            lbList = new List<CApLBData>();
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the document does not fetch external resources such as a DTD
                // while loading.
                doc.XmlResolver = null;
                doc.Load(xmlStream);

                this.nsmgr = new XmlNamespaceManager(doc.NameTable);
                // Binding fb to the root element's own namespace lets the queries match whatever
                // namespace the file declares.
                nsmgr.AddNamespace("fb", doc.DocumentElement.NamespaceURI);

                // pou elements at any depth are read, but only those with pouType functionBlock;
                // other pou types are skipped.
                XmlNodeList funcBlocks = doc.DocumentElement.SelectNodes("descendant::fb:pou[@pouType='functionBlock']", this.nsmgr);

                foreach (XmlNode fbXmlNode in funcBlocks)
                {
                    CApLBData lbData = new CApLBData();
                    string name = fbXmlNode.Attributes["name"].Value;
                    lbData.Name = name;
                    lbData.Entries = new List<CApLBDataEntry>();
                    XmlNodeList varNodeList = fbXmlNode.SelectNodes("descendant::fb:inputVars/fb:variable", this.nsmgr);
                    foreach (XmlNode varNode in varNodeList)
                    {
                        CApLBDataVariable dataVar = new CApLBDataEntry();
                        PopulateDataVariable(varNode, ref dataVar);
                        lbData.Entries.Add(dataVar as CApLBDataEntry);
                    }

                    lbData.Exits = new List<CApLBDataExit>();
                    varNodeList = fbXmlNode.SelectNodes("descendant::fb:outputVars/fb:variable", this.nsmgr);
                    foreach (XmlNode varNode in varNodeList)
                    {
                        CApLBDataVariable dataVar = new CApLBDataExit();
                        PopulateDataVariable(varNode, ref dataVar);
                        lbData.Exits.Add(dataVar as CApLBDataExit);
                    }

                    lbData.Parameters = new List<CApLBDataParameter>();
                    lbData.Constants = new List<CApLBDataConstant>();
                    varNodeList = fbXmlNode.SelectNodes("descendant::fb:localVars/fb:variable", this.nsmgr);
                    foreach (XmlNode varNode in varNodeList)
                    {
                        // Local variables are split by their enclosing localVars section: constant
                        // exactly equal to true makes a constant, while any other value or a
                        // missing attribute makes a parameter.
                        if (varNode.ParentNode.Attributes["constant"] != null && varNode.ParentNode.Attributes["constant"].Value == "true")
                        {
                            CApLBDataVariable dataVar = new CApLBDataConstant();
                            PopulateDataVariable(varNode, ref dataVar);
                            // Only a simpleValue carrying a value attribute gives an initial
                            // value; any other initial value form leaves InitialValue null.
                            XmlNode initValueNode = varNode.SelectSingleNode("fb:initialValue/fb:simpleValue[@value]", this.nsmgr);
                            if (initValueNode != null && initValueNode.Attributes["value"] != null)
                            {
                                (dataVar as CApLBDataConstant).InitialValue = initValueNode.Attributes["value"].Value;
                            }
                            else
                            {
                                (dataVar as CApLBDataConstant).InitialValue = null;
                            }
                            lbData.Constants.Add(dataVar as CApLBDataConstant);
                        }
                        else
                        {
                            CApLBDataVariable dataVar = new CApLBDataParameter();
                            PopulateDataVariable(varNode, ref dataVar);
                            lbData.Parameters.Add(dataVar as CApLBDataParameter);
                        }
                    }
                    // BODY
                    CApLBBody body = new CApLBBody();
                    // Starts false and becomes true only when an ST body parses; a missing body,
                    // an ST element without text, or another language keeps it false.
                    body.ParsingResult = false;


                    XmlNode bodyXMLNode = fbXmlNode.SelectSingleNode("fb:body", this.nsmgr);
                    if (bodyXMLNode != null)
                    {
                        // The first child is taken as the language element, and its name is
                        // matched case-sensitively to the language enum; names that do not match
                        // become Undefined.
                        XmlNode langNode = bodyXMLNode.FirstChild;
                        if (langNode != null)
                        {
                            string langString = langNode.Name;
                            CApLBBodyLanguageTypeEnum lbType;
                            if (!Enum.TryParse<CApLBBodyLanguageTypeEnum>(langString, out lbType))
                            {
                                lbType = CApLBBodyLanguageTypeEnum.Undefined;
                            }
                            body.Language = lbType;
                        }
                        if (body.Language == CApLBBodyLanguageTypeEnum.ST)
                        {
                            if (langNode.FirstChild != null && langNode.FirstChild.FirstChild != null)
                            {

                                // Reads only the first node two levels below the language element,
                                // that is, the text inside its first child element.
                                string expression = langNode.FirstChild.FirstChild.Value;
                                List<Tuple<string, string>> assignments;
                                body.ParsingResult = ParseExpression(expression, out assignments);
                                body.Assignments = assignments;
                            }
                        }
                    }
                    lbData.Body = body;


                    lbList.Add(lbData);

                }
            }
            catch (XmlException ex)
            {
                errorMessage = ex.Message;
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Copies the name attribute and the element name of the first child of fb:type, then
        /// matches that name case-insensitively to the data type enum, falling back to Undefined.
        /// It always returns true; a missing name attribute or type element throws instead.
        /// </summary>
        private bool PopulateDataVariable(XmlNode xmlNode, ref CApLBDataVariable variable)
        {
            variable.Name = xmlNode.Attributes["name"].Value;
            variable.TypeString = xmlNode.SelectSingleNode("fb:type/*", this.nsmgr).Name;

            CApLBDataTypeEnum varType;
            if (!Enum.TryParse<CApLBDataTypeEnum>(variable.TypeString, true, out varType))
            {
                varType = CApLBDataTypeEnum.Undefined;
            }
            variable.Type = varType;

            return true;
        }

        /// <summary>
        /// Returns false as soon as validation fails or a statement does not split into exactly two
        /// parts on :=; assignments then holds only the pairs added before that. Example: "a := b
        /// AND c; d := 1;" gives (a, b AND c) and (d, 1), while a whitespace-only piece between two
        /// semicolons fails the two-part test.
        /// </summary>
        private bool ParseExpression(string expressionString, out List<Tuple<string, string>> assignments)
        {
            assignments = new List<Tuple<string, string>>();

            // Remove comments before parsing the expressions
            expressionString = RemoveComments(expressionString, "(*", "*)");    // remove comments
            expressionString = RemoveComments(expressionString, "/*", "*/");    // remove comments
            // Line comments are removed together with their closing newline, which joins the two
            // lines, so statements still depend on semicolons to stay apart.
            expressionString = RemoveComments(expressionString, "//", "\n");    // remove comments

            // The & replacement runs last because, done first, it would turn &gt; and &lt; into
            // ANDgt; and ANDlt; before they could be decoded.
            expressionString = expressionString.Replace("&gt;", ">").Replace("&lt;", "<").Replace("&", "AND");

            // Check if there are any keywords we do not support
            if (!ValidateExpression(expressionString))
            {
                return false;
            }

            string[] assignmentsWithoutComments = expressionString.Trim().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> assignmentsWithoutCommentsList = new List<string>(assignmentsWithoutComments);

            foreach (string assignment in assignmentsWithoutCommentsList)
            {
                string[] assignmentStrings = assignment.Trim().Split(new[] { ":=" }, StringSplitOptions.RemoveEmptyEntries);

                if (assignmentStrings.Length != 2)
                {
                    return false;
                }
                assignments.Add(Tuple.Create<string, string>(assignmentStrings[0].Trim(), assignmentStrings[1].Trim()));
            }

            return true;
        }

        /// <summary>
        /// Removes each span from openBracketString through the next closedBracketString, markers
        /// included, and searches again from the start after each removal. An opening with no
        /// closing cuts off the rest of the text. Comments are not matched as nested pairs: in "(*
        /// a (* b *) c *)" the first *) ends the comment and " c *)" remains.
        /// </summary>
        private string RemoveComments(string expressionString, string openBracketString, string closedBracketString)
        {
            for (int positionOfOpening = expressionString.IndexOf(openBracketString); positionOfOpening > -1; positionOfOpening = expressionString.IndexOf(openBracketString))
            {
                int positionOfClosing = expressionString.IndexOf(closedBracketString, positionOfOpening);
                if (positionOfClosing < 0)
                {
                    // Comment runs to the end of the text.
                    expressionString = expressionString.Remove(positionOfOpening);
                }
                else
                {
                    expressionString = expressionString.Remove(positionOfOpening, ((positionOfClosing - positionOfOpening) + closedBracketString.Length));
                }
            }

            return expressionString;
        }

        /// <summary>
        /// Upper-cases the text and splits it on :=, spaces, semicolons, newlines and parentheses,
        /// then fails if any whole token is one of the listed keywords, so a name that only
        /// contains one, such as IFX, passes. It also fails on &lt;=, &gt;= or ** anywhere in the
        /// text.
        /// </summary>
        private bool ValidateExpression(string expressionString)
        {
            string[] keywordsNotSupported = new[] { "IF", "ELSE", "MOD", "ELSIF", "THEN", "CASE", "END_IF", "OF", "END_CASE", "FOR", "RETURN", "END_FOR", "WHILE", "END_WHILE", "REPEAT", "DO", "UNTIL", "END_REPEAT", "EXIT" };
            string[] tokens = expressionString.Trim().ToUpper().Split(new[] { ":=", " ", ";", "\n", "(", ")" }, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Intersect(keywordsNotSupported).Count() > 0)
            {
                return false;
            }
            // Also check for unsupported operators: <= and > =
            // Also check for pow operator: **
            if (expressionString.IndexOf("<=") != -1 || expressionString.IndexOf(">=") != -1 || expressionString.IndexOf("**") != -1)
            {
                return false;
            }

            return true;
        }


    }

}
