// Engine stand-in plumbing (no Unity counterpart): a yielded object implementing it (WWW,
// AsyncOperation) holds its coroutine while keepWaiting is true.
namespace UnityEngine
{
	internal interface IYieldWait
	{
		bool keepWaiting { get; }
	}
}
