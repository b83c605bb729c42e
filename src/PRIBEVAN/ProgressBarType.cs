/*
 * Progress bar kinds, Image or Slider, where Image is the zero default.
 */
namespace PRIBEVAN
{
	public enum ProgressBarType
	{
		Image,
		Slider,
	}
}
