/*
 * Keeps a registry of named card streams plus a separate set of active ones drawn from it, and
 * passes load, paging, reset and destroy calls on to the active set only. A stream must be
 * registered with AddStream before AddActiveStream can mark it active, because activation looks
 * the name up through GetStream and throws KeyNotFoundException otherwise. Names are
 * case-sensitive dictionary keys, and a duplicate name is rejected with ArgumentException in both
 * sets.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Layout
{
	public class CardStreams
	{
		#region Public Properties

		/// <summary>
		/// Returns every registered stream, including ones that were never made active.
		/// </summary>
		public IEnumerable<ICardStream> Streams
		{
			get { return this.streams.Values; }
		}

		#endregion Public Properties

		#region Private Members

		#region Data Members

		private Dictionary<string, ICardStream> streams = new Dictionary<string, ICardStream>();
		/// <summary>
		/// Subset of streams that receive load, paging, reset and destroy calls; each value is the
		/// same instance stored under that name in streams.
		/// </summary>
		private Dictionary<string, ICardStream> activeStreams = new Dictionary<string, ICardStream>();

		#endregion Data Members

		#endregion Private Members

		#region Public Methods

		public ICardStream GetStream(string streamName)
		{
			ArgumentValidator.ValidateNullOrWhiteSpace(nameof(streamName), streamName);

			ICardStream item;
			if (!streams.TryGetValue(streamName, out item))
			{
				throw new KeyNotFoundException("The stream with name '" + streamName + "' does not exist for this card layout");
			}

			return item;
		}

		public T GetStream<T>(string streamName)
			where T : class, ICardStream
		{
			ICardStream item = GetStream(streamName);
			// The pattern both tests and casts, so a stream of another type throws
			// InvalidCastException rather than returning null.
			if (!(item is T castedItem))
			{
				throw new InvalidCastException(string.Format("The stream with name '{0}' and type '{1}' was not of the expected card stream type '{2}'", streamName, item.GetType(), typeof(T)));
			}

			return castedItem;
		}

		public void AddStream(string streamName, ICardStream stream)
		{
			ArgumentValidator.ValidateNull(nameof(stream), stream);
			ArgumentValidator.ValidateNullOrWhiteSpace(nameof(streamName), streamName);

			if (this.streams.ContainsKey(streamName))
			{
				throw new ArgumentException("Encountered non-unqiue stream name '" + streamName + "'");
			}

			this.streams[streamName] = stream;
		}

		public void AddActiveStream(string streamName)
		{
			ArgumentValidator.ValidateNullOrWhiteSpace(nameof(streamName), streamName);

			if (this.activeStreams.ContainsKey(streamName))
			{
				throw new ArgumentException("Encountered non-unqiue active stream name '" + streamName + "'");
			}

			ICardStream stream = GetStream(streamName);
			this.activeStreams[streamName] = stream;
		}

		public Task LoadCardsAsync(bool bypassCache = false)
		{
			// One active stream returns its own task directly, several are combined with WhenAll
			// so the result completes only when all have, and none gives an already completed
			// task.
			if (this.activeStreams.Count == 1)
			{
				var onlyPair = this.activeStreams.First();
				return onlyPair.Value.LoadCardsAsync(bypassCache);
			}
			else if (this.activeStreams.Count > 1)
			{
				var tasks = new List<Task>();
				foreach (var stream in this.activeStreams)
				{
					tasks.Add(stream.Value.LoadCardsAsync(bypassCache));
				}

				return Task.WhenAll(tasks);
			}
			else
			{
				return Task.FromResult(0);
			}
		}

		public Task LoadCardsOfNextPageAsync(bool bypassCache = false)
		{
			// Same one, many or none dispatch as LoadCardsAsync, applied to the next page of each
			// active stream.
			if (this.activeStreams.Count == 1)
			{
				var onlyPair = this.activeStreams.First();
				return onlyPair.Value.LoadCardsOfNextPageAsync(bypassCache);
			}
			else if (this.activeStreams.Count > 1)
			{
				var tasks = new List<Task>();
				foreach (var stream in this.activeStreams)
				{
					tasks.Add(stream.Value.LoadCardsOfNextPageAsync(bypassCache));
				}

				return Task.WhenAll(tasks);
			}
			else
			{
				return Task.FromResult(0);
			}
		}

		public bool CanPageMoreCards()
		{
			// True if any active stream can page further; with no active streams this is false.
			return this.activeStreams.Any(kvp => kvp.Value.CanPageMoreCards());
		}

		public void Reset(CardLayoutStyleInfo info)
		{
			// Only active streams are reset or destroyed; registered streams that were never
			// activated are left alone.
			foreach (var stream in this.activeStreams)
			{
				stream.Value.Reset(info);
			}
		}

		public void OnDestroy()
		{
			foreach (var stream in this.activeStreams)
			{
				stream.Value.OnDestroy();
			}
		}

		#endregion Public Methods
	}
}
