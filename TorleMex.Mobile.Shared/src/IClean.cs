/*
 * Contract with a single CleanUp operation for implementers to run on request.
 */
namespace TorleMex.Mobile.Shared
{
	public interface IClean
	{
		void CleanUp();
	}
}
