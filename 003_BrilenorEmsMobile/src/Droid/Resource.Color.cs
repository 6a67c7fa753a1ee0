/*
 * Before Color is first used, its static constructor asks the Android runtime to update resource
 * ID values.
 */
#pragma warning disable 1591

namespace Brilenor.Ems.Mobile.Droid
{
	// Aapt.exe generated file
	public partial class Resource
	{
		public partial class Color
		{
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			/// <summary>
			/// Being private, this constructor stops Color from being instantiated.
			/// </summary>
			private Color()
			{
			}
		}
	}
}
#pragma warning restore 1591
