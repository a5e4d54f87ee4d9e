/*
 * Name and image bytes of a bend part offered for loading.
 */
namespace BrilaRo.Models
{
	public class AvailableBendPart
	{
		public AvailableBendPart(string name, byte[] image)
		{
			Name = name;
			Image = image;
		}

		public string Name { get; private set; }
		public byte[] Image { get; private set; }
	}
}
