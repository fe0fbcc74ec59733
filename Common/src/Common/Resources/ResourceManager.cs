/*
 * Textures made from the images embedded under Common.Resources, e.g. Common.Resources.MeasureGizmo.png.
 */
using Common.BitmapFont;
using Common.DependencyServices;

namespace Common.Resources
{
	public static class ResourceManager
	{
		public enum Type
		{
			MeasureGizmo,
			MeasureGizmoDisabled,
			MeasureTarget
		}

		public static Texture CreateTexture(IRenderer renderer, Type type)
		{
			var name = "Common.Resources." + type + ".png";
			return renderer.CreateTexture(BitmapFontLoader.GetEmbeddedResource(name), name);
		}
	}
}
