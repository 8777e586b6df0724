/*
 * Turns failing native status codes into PoomException.
 */
namespace POOM
{
	public class ErrorHlp
	{
		static public void TestHR(int result)
		{
			// Negative values mean failure, while zero and positive codes return silently.
			if(result < 0)
				throw new PoomException(result);
		}
	}
}
