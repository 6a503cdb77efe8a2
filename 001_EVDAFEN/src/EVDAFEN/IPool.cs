/*
 * Pool contract: take objects out, recycle them back, query counts.
 */
namespace EVDAFEN
{
	public interface IPool<T>
	{
		T Take();
		void Recycle( T pObject );
		int Balance { get; }
		int Count { get; }
		bool IsEmpty { get; }
		bool CanTake { get; }
	}
}
