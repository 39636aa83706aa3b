#pragma warning disable 1591

namespace IxroVo.Droid {
    
    
    /// <summary>
    ///  Auto-generated class containing references to Resources
    ///  at compilation time.
    /// 
    ///  This class is called Resource becuase Resources is
    ///  a reserved word in Android.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.1.111")]
    public partial class Resource {
        
        public partial class Styleable {
            
            private Styleable() {
            }
        }
        
        public partial class Xml {
            
            // aapt resource value: 0x7f0f0000
            public const int file_paths = 2132017152;
            
            // aapt resource value: 0x7f0f0001
            public const int image_share_filepaths = 2132017153;
            
            // aapt resource value: 0x7f0f0002
            public const int standalone_badge = 2132017154;
            
            // aapt resource value: 0x7f0f0003
            public const int standalone_badge_gravity_bottom_end = 2132017155;
            
            // aapt resource value: 0x7f0f0004
            public const int standalone_badge_gravity_bottom_start = 2132017156;
            
            // aapt resource value: 0x7f0f0005
            public const int standalone_badge_gravity_top_start = 2132017157;
            
            // aapt resource value: 0x7f0f0006
            public const int standalone_badge_offset = 2132017158;
            
            // aapt resource value: 0x7f0f0007
            public const int xamarin_essentials_fileprovider_file_paths = 2132017159;
            
            static Xml() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
