#pragma warning disable 1591

namespace IxroVo.Droid {
	
	
	/// <summary>
	/// Wrapper class for Android resource IDs.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.1.111")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}

#pragma warning restore 1591
