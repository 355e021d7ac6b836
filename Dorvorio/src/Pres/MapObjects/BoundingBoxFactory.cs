using System.Collections.Generic;

namespace Dorvorio.Pres.MapObjects
{
	/// <summary>
	/// This main idea behind this class is to control the instantiation of the bounding boxes.
	/// sometimes we want a specific set of objects to be instantiated together, but one by one 
	/// and not all at the same frame.
	/// </summary>
	public class BoundingBoxFactory
	{

		private static BoundingBoxFactory _instance;

		private Queue<MapObject> _pendingCreation = new Queue<MapObject>();
		
		
		public static BoundingBoxFactory Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new BoundingBoxFactory();
				}

				return _instance;
			}
		}

		/// <summary>
		/// Drops the instance along with any queued owners. The next Instance access starts with an
		/// empty queue.
		/// </summary>
		public static void Shutdown()
		{
			_instance = null;
		}

		/// <summary>
		/// This method queues the MapObject to be instantiated in a later coroutine.
		/// </summary>
		/// <param name="owner">the object that should receive a bounding box</param>
		public void QueueInstantiation(MapObject owner)
		{
			_pendingCreation.Enqueue(owner);
		}
		

		/// <summary>
		/// Creates at most maxSpawnCount bounding boxes per call, in queue order. The empty checks
		/// keep Dequeue from throwing. With five queued and Tick(2), three calls create 2, 2, then
		/// 1.
		/// </summary>
		public void Tick(int maxSpawnCount = 1)
		{
			if (_pendingCreation.Count == 0)
				return;
			
			for (var i = 0; i < maxSpawnCount; i++)
			{
				var next = _pendingCreation.Dequeue();
				next.AssignBoundingBox();

				if (_pendingCreation.Count == 0)
					break;
			}
		}
		
	}
}
