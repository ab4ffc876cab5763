// Stand-in for Unity's AndroidJNI: local frames and thread attachment have nothing to manage here.
namespace UnityEngine
{
	public static class AndroidJNI
	{
		public static int PushLocalFrame(int capacity)
		{
			return 0;
		}

		public static System.IntPtr PopLocalFrame(System.IntPtr ptr)
		{
			return ptr;
		}

		public static int AttachCurrentThread()
		{
			return 0;
		}
	}
}
