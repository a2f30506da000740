namespace Oblafen.Platform.Core.Expressions.Engine {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class TimeZoneAbbreviations {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TimeZoneAbbreviations() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Oblafen.Platform.Core.Expressions.Engine.TimeZoneAbbreviations", typeof(TimeZoneAbbreviations).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ACDT {
            get {
                return ResourceManager.GetString("ACDT", resourceCulture);
            }
        }

        internal static string ACST {
            get {
                return ResourceManager.GetString("ACST", resourceCulture);
            }
        }

        internal static string AEDT {
            get {
                return ResourceManager.GetString("AEDT", resourceCulture);
            }
        }

        internal static string AEST {
            get {
                return ResourceManager.GetString("AEST", resourceCulture);
            }
        }

        internal static string AFT {
            get {
                return ResourceManager.GetString("AFT", resourceCulture);
            }
        }

        internal static string AKST {
            get {
                return ResourceManager.GetString("AKST", resourceCulture);
            }
        }

        internal static string AMST {
            get {
                return ResourceManager.GetString("AMST", resourceCulture);
            }
        }

        internal static string ARAB {
            get {
                return ResourceManager.GetString("ARAB", resourceCulture);
            }
        }

        internal static string ARABIA {
            get {
                return ResourceManager.GetString("ARABIA", resourceCulture);
            }
        }

        internal static string ARABIC {
            get {
                return ResourceManager.GetString("ARABIC", resourceCulture);
            }
        }

        internal static string ART {
            get {
                return ResourceManager.GetString("ART", resourceCulture);
            }
        }

        internal static string AST {
            get {
                return ResourceManager.GetString("AST", resourceCulture);
            }
        }

        internal static string AWST {
            get {
                return ResourceManager.GetString("AWST", resourceCulture);
            }
        }

        internal static string AZOST {
            get {
                return ResourceManager.GetString("AZOST", resourceCulture);
            }
        }

        internal static string AZT {
            get {
                return ResourceManager.GetString("AZT", resourceCulture);
            }
        }

        internal static string CAST {
            get {
                return ResourceManager.GetString("CAST", resourceCulture);
            }
        }

        internal static string CAT {
            get {
                return ResourceManager.GetString("CAT", resourceCulture);
            }
        }

        internal static string CBST {
            get {
                return ResourceManager.GetString("CBST", resourceCulture);
            }
        }

        internal static string CCS {
            get {
                return ResourceManager.GetString("CCS", resourceCulture);
            }
        }

        internal static string CEST {
            get {
                return ResourceManager.GetString("CEST", resourceCulture);
            }
        }

        internal static string CET {
            get {
                return ResourceManager.GetString("CET", resourceCulture);
            }
        }

        internal static string CGT {
            get {
                return ResourceManager.GetString("CGT", resourceCulture);
            }
        }

        internal static string CHN {
            get {
                return ResourceManager.GetString("CHN", resourceCulture);
            }
        }

        internal static string CPST {
            get {
                return ResourceManager.GetString("CPST", resourceCulture);
            }
        }

        internal static string CST {
            get {
                return ResourceManager.GetString("CST", resourceCulture);
            }
        }

        internal static string CSTM {
            get {
                return ResourceManager.GetString("CSTM", resourceCulture);
            }
        }

        internal static string CVT {
            get {
                return ResourceManager.GetString("CVT", resourceCulture);
            }
        }

        internal static string DST {
            get {
                return ResourceManager.GetString("DST", resourceCulture);
            }
        }

        internal static string EAT {
            get {
                return ResourceManager.GetString("EAT", resourceCulture);
            }
        }

        internal static string EET {
            get {
                return ResourceManager.GetString("EET", resourceCulture);
            }
        }

        internal static string EGY {
            get {
                return ResourceManager.GetString("EGY", resourceCulture);
            }
        }

        internal static string EKB {
            get {
                return ResourceManager.GetString("EKB", resourceCulture);
            }
        }

        internal static string ESAST {
            get {
                return ResourceManager.GetString("ESAST", resourceCulture);
            }
        }

        internal static string EST {
            get {
                return ResourceManager.GetString("EST", resourceCulture);
            }
        }

        internal static string FJT {
            get {
                return ResourceManager.GetString("FJT", resourceCulture);
            }
        }

        internal static string FLE {
            get {
                return ResourceManager.GetString("FLE", resourceCulture);
            }
        }

        internal static string GET {
            get {
                return ResourceManager.GetString("GET", resourceCulture);
            }
        }

        internal static string GMT {
            get {
                return ResourceManager.GetString("GMT", resourceCulture);
            }
        }

        internal static string GST {
            get {
                return ResourceManager.GetString("GST", resourceCulture);
            }
        }

        internal static string GTB {
            get {
                return ResourceManager.GetString("GTB", resourceCulture);
            }
        }

        internal static string HAST {
            get {
                return ResourceManager.GetString("HAST", resourceCulture);
            }
        }

        internal static string IRST {
            get {
                return ResourceManager.GetString("IRST", resourceCulture);
            }
        }

        internal static string ISRAEL {
            get {
                return ResourceManager.GetString("ISRAEL", resourceCulture);
            }
        }

        internal static string IST {
            get {
                return ResourceManager.GetString("IST", resourceCulture);
            }
        }

        internal static string JRD {
            get {
                return ResourceManager.GetString("JRD", resourceCulture);
            }
        }

        internal static string JST {
            get {
                return ResourceManager.GetString("JST", resourceCulture);
            }
        }

        internal static string KST {
            get {
                return ResourceManager.GetString("KST", resourceCulture);
            }
        }

        internal static string MAST {
            get {
                return ResourceManager.GetString("MAST", resourceCulture);
            }
        }

        internal static string MEST {
            get {
                return ResourceManager.GetString("MEST", resourceCulture);
            }
        }

        internal static string MMT {
            get {
                return ResourceManager.GetString("MMT", resourceCulture);
            }
        }

        internal static string MRC {
            get {
                return ResourceManager.GetString("MRC", resourceCulture);
            }
        }

        internal static string MSK {
            get {
                return ResourceManager.GetString("MSK", resourceCulture);
            }
        }

        internal static string MST {
            get {
                return ResourceManager.GetString("MST", resourceCulture);
            }
        }

        internal static string MSTM {
            get {
                return ResourceManager.GetString("MSTM", resourceCulture);
            }
        }

        internal static string MUT {
            get {
                return ResourceManager.GetString("MUT", resourceCulture);
            }
        }

        internal static string MVD {
            get {
                return ResourceManager.GetString("MVD", resourceCulture);
            }
        }

        internal static string NAEST {
            get {
                return ResourceManager.GetString("NAEST", resourceCulture);
            }
        }

        internal static string NAST {
            get {
                return ResourceManager.GetString("NAST", resourceCulture);
            }
        }

        internal static string NCAST {
            get {
                return ResourceManager.GetString("NCAST", resourceCulture);
            }
        }

        internal static string NLT {
            get {
                return ResourceManager.GetString("NLT", resourceCulture);
            }
        }

        internal static string NMT {
            get {
                return ResourceManager.GetString("NMT", resourceCulture);
            }
        }

        internal static string NPT {
            get {
                return ResourceManager.GetString("NPT", resourceCulture);
            }
        }

        internal static string NZST {
            get {
                return ResourceManager.GetString("NZST", resourceCulture);
            }
        }

        internal static string PAK {
            get {
                return ResourceManager.GetString("PAK", resourceCulture);
            }
        }

        internal static string PSA {
            get {
                return ResourceManager.GetString("PSA", resourceCulture);
            }
        }

        internal static string PST {
            get {
                return ResourceManager.GetString("PST", resourceCulture);
            }
        }

        internal static string PSTM {
            get {
                return ResourceManager.GetString("PSTM", resourceCulture);
            }
        }

        internal static string ROM {
            get {
                return ResourceManager.GetString("ROM", resourceCulture);
            }
        }

        internal static string SAEST {
            get {
                return ResourceManager.GetString("SAEST", resourceCulture);
            }
        }

        internal static string SAPST {
            get {
                return ResourceManager.GetString("SAPST", resourceCulture);
            }
        }

        internal static string SAST {
            get {
                return ResourceManager.GetString("SAST", resourceCulture);
            }
        }

        internal static string SAWST {
            get {
                return ResourceManager.GetString("SAWST", resourceCulture);
            }
        }

        internal static string SEA {
            get {
                return ResourceManager.GetString("SEA", resourceCulture);
            }
        }

        internal static string SLST {
            get {
                return ResourceManager.GetString("SLST", resourceCulture);
            }
        }

        internal static string SMO {
            get {
                return ResourceManager.GetString("SMO", resourceCulture);
            }
        }

        internal static string SSK {
            get {
                return ResourceManager.GetString("SSK", resourceCulture);
            }
        }

        internal static string SST {
            get {
                return ResourceManager.GetString("SST", resourceCulture);
            }
        }

        internal static string TON {
            get {
                return ResourceManager.GetString("TON", resourceCulture);
            }
        }

        internal static string TSM {
            get {
                return ResourceManager.GetString("TSM", resourceCulture);
            }
        }

        internal static string TWT {
            get {
                return ResourceManager.GetString("TWT", resourceCulture);
            }
        }

        internal static string USEST {
            get {
                return ResourceManager.GetString("USEST", resourceCulture);
            }
        }

        internal static string USMST {
            get {
                return ResourceManager.GetString("USMST", resourceCulture);
            }
        }

        internal static string VNZ {
            get {
                return ResourceManager.GetString("VNZ", resourceCulture);
            }
        }

        internal static string VVS {
            get {
                return ResourceManager.GetString("VVS", resourceCulture);
            }
        }

        internal static string WAT {
            get {
                return ResourceManager.GetString("WAT", resourceCulture);
            }
        }

        internal static string WCAST {
            get {
                return ResourceManager.GetString("WCAST", resourceCulture);
            }
        }

        internal static string WET {
            get {
                return ResourceManager.GetString("WET", resourceCulture);
            }
        }

        internal static string WPT {
            get {
                return ResourceManager.GetString("WPT", resourceCulture);
            }
        }

        internal static string YAKT {
            get {
                return ResourceManager.GetString("YAKT", resourceCulture);
            }
        }
    }
}
