namespace NORSAVANAlexa.Properties {
    
    
    /// <summary>
    ///   K&#246;nsklaserad, starkt skriven resursklass f&#246;r att s&#246;ka efter lokaliserade str&#228;ngar osv.
    /// </summary>
    // Den h&#228;r klassen har genererats automatiskt av StronglyTypedResourceBuilder
    // -klass via ett verktyg som t.ex. ResGen eller Visual Studio.
    // F&#246;r att l&#228;gga till eller ta bort en medlem, redigera .ResX-filen och k&#246;r sedan ResGen
    // med alternativet /str, eller skapa om VS-projektet.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returnerar den cachelagrade ResourceManager-instans som anv&#228;nds av den h&#228;r klassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NORSAVANAlexa.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Alla beh&#246;righetsinst&#228;llningar f&#246;r aktuell tr&#229;d &#229;sidosatt f&#246;r den h&#228;r
        ///   resource starkt skriven klass.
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
    }
}
