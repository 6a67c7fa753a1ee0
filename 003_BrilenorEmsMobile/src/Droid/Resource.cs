#pragma warning disable 1591

namespace Brilenor.Ems.Mobile.Droid
{
	// Aapt.exe generated file
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource
	{
		public partial class Color
		{
			/// <summary>
			/// Static constructor runs before first access to Color, so identifier values are
			/// refreshed before use.
			/// </summary>
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			/// <summary>
			/// Private constructor keeps this holder from being instantiated.
			/// </summary>
			private Color()
			{
			}
		}
	}
}
#pragma warning restore 1591
