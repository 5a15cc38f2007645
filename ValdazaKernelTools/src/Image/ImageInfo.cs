namespace Valdaza.Kernel.Tools.Image
{
	/// <summary>
	/// Size of an image file in pixels; -1 when unknown.
	/// </summary>
	public class ImageInfo
	{
		private readonly int _width;
		private readonly int _height;

		public ImageInfo(int width, int height)
		{
			_width = width;
			_height = height;
		}

		public int Width { get { return _width; } }
		public int Height { get { return _height; } }
	}
}
