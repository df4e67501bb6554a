/*
 * Declares a buffer contract with a length, a settable segment window and a raw unsafe pointer.
 */
namespace dratanix
{
	public interface DirectBuffer
	{
		void  clearSegment();
		int length();
		void  setSegment(int offset, int length);
		unsafe void* _getPtr();
	}
}
