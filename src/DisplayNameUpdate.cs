/*
 * Resets the names of all location operations under the operation root and of all components under
 * the physical root. For each object the tID is read, and the name becomes the text after its last
 * dot. Operations are renamed first, then components, in two separate passes that share
 * GetPrivateName. Category and command name come from the SolroTorResources table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EngineeringInternalExtension;
using Tecnomatix.Engineering;

namespace SolroTor
{
    public class DisplayNameUpdate : TxButtonCommand
    {
        public DisplayNameUpdate()
            : base()
        {
        }

        /// <summary>
        /// the function to excute the command.
        /// </summary>
        /// <param name="cmdParams">the application that trigger this command.</param>
        public override void Execute(object cmdParams)
        {
            //the Operation root 
           TxOperationRoot opRoot = TxApplication.ActiveDocument.OperationRoot;

           // filter only the location operations
           TxObjectList opList = opRoot.GetAllDescendants(new TxTypeFilter(typeof(ITxLocationOperation)));

           // Only descendants that pass the ITxLocationOperation filter are visited, and every one
           // is renamed even when its name already matches.
           foreach (ITxLocationOperation op in opList)
            {
                // Get the Op tID
                string opTID = TxConvertor.Object2tID(op);

                //get pirvate name op tID
                string opPrivateName = GetPrivateName(opTID);

                //set display name to private name
                op.Name = opPrivateName;
                }
           // Second pass, over the physical tree with a component filter; it does not depend on
           // the operation pass above.
           TxTypeFilter typeFilter = new TxTypeFilter(typeof(ITxComponent));
           TxObjectList componentsList = TxApplication.ActiveDocument.PhysicalRoot.GetAllDescendants(typeFilter);
            
           foreach (ITxComponent component in componentsList)
               {
                   // Get the component tID
                   string componentTID = TxConvertor.Object2tID(component);

                   //get pirvate name of tID
                   string componentPrivateName = GetPrivateName(componentTID);

                   //set display name to private name
                   component.Name = componentPrivateName;
               }
        }
       
        /// <summary>
        /// Returns the part of the tID after its last dot. With no dot, LastIndexOf gives -1, so
        /// nothing is removed and the whole tID is returned. Example: for "x.y.z" the last dot is
        /// at index 3, so four characters are removed, leaving "z".
        /// </summary>
        private string GetPrivateName(string tID)
        {
            
            int lastDotIndex = tID.LastIndexOf(".");
            string PrivateName = tID.Remove(0,lastDotIndex + 1) ;
            return PrivateName;

        }

        public override string Category
        {
            get
            {
                System.Resources.ResourceManager resourceMng = new System.Resources.ResourceManager("SolroTor.SolroTorResources",
                    GetType().Assembly);

                return resourceMng.GetString("DISPLAYNAMEUPDATECATEGORY");
            }

        }

        public override string Name
        {
            get
            {
                System.Resources.ResourceManager resourceMng = new System.Resources.ResourceManager("SolroTor.SolroTorResources",
                   GetType().Assembly);

                return resourceMng.GetString("DISPLAYNAMEUPDATECMDNAME");
            }
        }
    }
}
