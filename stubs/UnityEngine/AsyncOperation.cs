// Stand-in for the Unity engine's AsyncOperation: a background scene load. Its progress rises over
// three frames to 0.9; the scene is built (activated) at the end of a frame once
// allowSceneActivation is true, after which progress is 1 and isDone is true. A coroutine that
// yields it waits until it is done.
namespace UnityEngine
{
	public class AsyncOperation : IYieldWait
	{
		internal int framesLoaded;

		internal AsyncOperation()
		{
			allowSceneActivation = true;
		}

		public float progress { get; internal set; }

		public bool isDone { get; internal set; }

		public bool allowSceneActivation { get; set; }

		bool IYieldWait.keepWaiting
		{
			get { return !isDone; }
		}
	}
}
