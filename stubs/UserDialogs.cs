// Stand-in for Acr.UserDialogs, which no package registry serves: the prompt opens on the phone
// stand-in's screen (Screen.cs) and the next line typed is its answer.
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
	public enum InputType
	{
		Email,
	}

	public class PromptConfig
	{
		public string Title { get; set; }
		public InputType InputType { get; set; }
		public bool IsCancellable { get; set; } = true;
	}

	public class PromptResult
	{
		public PromptResult(string text)
		{
			Text = text;
		}

		public string Text { get; }
	}

	public interface IUserDialogs
	{
		Task<PromptResult> PromptAsync(PromptConfig config);
	}

	public class UserDialogs : IUserDialogs
	{
		public static IUserDialogs Instance { get; private set; }

		public static void Init(Android.App.Activity activity)
		{
			Instance = new UserDialogs();
		}

		public Task<PromptResult> PromptAsync(PromptConfig config)
		{
			var result = new TaskCompletionSource<PromptResult>();
			Stubs.Screen.Open("prompt: " + config.Title, answer =>
			{
				if (answer == null && !config.IsCancellable)
					return false;
				result.SetResult(new PromptResult(answer));
				return true;
			});
			return result.Task;
		}
	}
}
