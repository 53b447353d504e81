// Stand-in for the ArabicSupport plug-in's ArabicFixer (only its switch).
namespace ArabicSupport {
	public static class ArabicFixer {
		public static bool needFix;
	}
}
