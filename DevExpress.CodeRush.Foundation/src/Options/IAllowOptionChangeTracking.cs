namespace DevExpress.CodeRush.Platform.Options {
	/// <summary>Marks an options container whose changes may be told to the usage event tracker.</summary>
	public interface IAllowOptionChangeTracking {
	}
}
