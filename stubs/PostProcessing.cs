// Stand-in for Unity's post-processing stack (UnityEngine.PostProcessing): the bloom and vignette
// settings that the game writes. Nothing is rendered.
namespace UnityEngine.PostProcessing
{
	public class PostProcessingProfile : ScriptableObject
	{
		public BloomModel bloom = new BloomModel();
		public VignetteModel vignette = new VignetteModel();
	}

	public class BloomModel
	{
		public Settings settings;

		public struct BloomSettings
		{
			public float intensity;

			public static BloomSettings defaultSettings { get { return new BloomSettings(); } }
		}

		public struct Settings
		{
			public BloomSettings bloom;

			public static Settings defaultSettings { get { return new Settings(); } }
		}
	}

	public class VignetteModel
	{
		public Settings settings;

		public struct Settings
		{
			public float intensity;

			public static Settings defaultSettings { get { return new Settings(); } }
		}
	}
}
