namespace DevExpress.CodeRush.Platform {
	/// <summary>Feedback shown to the user while the engine works (the IDE's status bar).</summary>
	public interface IFeedback {
	}

	/// <summary>The status bar's message, progress and animation.</summary>
	public interface IFeedbackService {
		string Message { get; set; }
		void UpdateProgress(int partsComplete, int totalParts);
		void ClearProgress();
		void StartAnimation(FeedbackAnimation animation);
		void StopAnimation();
	}

	/// <summary>The status bar's animations (the IDE's animation icons).</summary>
	public enum FeedbackAnimation : short {
		Clock = 0
	}
}
