// Stand-in for ZXing.Net.Mobile, which no package registry serves: the camera is the phone
// stand-in's screen (Screen.cs), the next line typed is the text it sees and an empty line
// cancels the scan. The result is ZXing.Net's own Result.
using System.Threading.Tasks;
using ZXing;

namespace ZXing.Mobile
{
	public class MobileBarcodeScanner
	{
		public static void Initialize(Android.App.Application application)
		{
		}

		public Task<Result> Scan()
		{
			var result = new TaskCompletionSource<Result>();
			Stubs.Screen.Open("camera: scan a code (an empty line cancels)", text =>
			{
				result.SetResult(string.IsNullOrEmpty(text) ? null : new Result(text, null, null, BarcodeFormat.QR_CODE));
				return true;
			});
			return result.Task;
		}
	}
}
