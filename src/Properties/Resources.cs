using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace CRMCustomerJournal.Properties
{
    // Strongly typed access to the localized strings.
    [DebuggerNonUserCode]
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class Resources
    {
        #region Fields
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;
        #endregion

        #region Constructors

        internal Resources()
        {
        }

        #endregion

        #region Public Properties

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("CRMCustomerJournal.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string AXConnectionError
        {
            get
            {
                return ResourceManager.GetString("AXConnectionError", resourceCulture);
            }
        }

        internal static string CanNotLaunchCRMForNewRow
        {
            get
            {
                return ResourceManager.GetString("CanNotLaunchCRMForNewRow", resourceCulture);
            }
        }

        internal static string CommitError
        {
            get
            {
                return ResourceManager.GetString("CommitError", resourceCulture);
            }
        }

        internal static string DataCommitedToAx
        {
            get
            {
                return ResourceManager.GetString("DataCommitedToAx", resourceCulture);
            }
        }

        internal static string EnteredCountIsInvalid
        {
            get
            {
                return ResourceManager.GetString("EnteredCountIsInvalid", resourceCulture);
            }
        }

        internal static string ErroInNote
        {
            get
            {
                return ResourceManager.GetString("ErroInNote", resourceCulture);
            }
        }

        internal static string Error
        {
            get
            {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        internal static string ErrorCreatingQuotationLine
        {
            get
            {
                return ResourceManager.GetString("ErrorCreatingQuotationLine", resourceCulture);
            }
        }

        internal static string ErrorInLogoff
        {
            get
            {
                return ResourceManager.GetString("ErrorInLogoff", resourceCulture);
            }
        }

        internal static string FieldMismatch
        {
            get
            {
                return ResourceManager.GetString("FieldMismatch", resourceCulture);
            }
        }

        internal static string FormFilledAlready
        {
            get
            {
                return ResourceManager.GetString("FormFilledAlready", resourceCulture);
            }
        }

        internal static string FormNotPopulated
        {
            get
            {
                return ResourceManager.GetString("FormNotPopulated", resourceCulture);
            }
        }

        internal static string FormOffLine
        {
            get
            {
                return ResourceManager.GetString("FormOffLine", resourceCulture);
            }
        }

        internal static string Information
        {
            get
            {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }

        internal static string InventLocationMissing
        {
            get
            {
                return ResourceManager.GetString("InventLocationMissing", resourceCulture);
            }
        }

        internal static string NoBusinessRelation
        {
            get
            {
                return ResourceManager.GetString("NoBusinessRelation", resourceCulture);
            }
        }

        internal static string NochangesInForm
        {
            get
            {
                return ResourceManager.GetString("NochangesInForm", resourceCulture);
            }
        }

        internal static string NoCustomerID
        {
            get
            {
                return ResourceManager.GetString("NoCustomerID", resourceCulture);
            }
        }

        internal static string NoRecordFound
        {
            get
            {
                return ResourceManager.GetString("NoRecordFound", resourceCulture);
            }
        }

        internal static string NotesFieldsMissing
        {
            get
            {
                return ResourceManager.GetString("NotesFieldsMissing", resourceCulture);
            }
        }

        internal static string RegistryPath
        {
            get
            {
                return ResourceManager.GetString("RegistryPath", resourceCulture);
            }
        }

        internal static string updateCommitError
        {
            get
            {
                return ResourceManager.GetString("updateCommitError", resourceCulture);
            }
        }

        internal static string Warning
        {
            get
            {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }

        #endregion
    }
}
