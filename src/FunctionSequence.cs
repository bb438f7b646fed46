/*
 * Runs queued start/end callback pairs one after another, each lasting its duration in seconds, as
 * long as its owner calls Update every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class FunctionSequence
{
	public delegate void SequenceFunction();

	public class SequenceItem
	{
		public SequenceFunction startFunc;

		public SequenceFunction endFunc;

		public float duration;

		public SequenceItem(SequenceFunction startFunc, SequenceFunction endFunc, float duration)
		{
			this.startFunc = startFunc;
			this.endFunc = endFunc;
			this.duration = duration;
		}
	}

	/// <summary>
	/// Items waiting behind the current one, started in FIFO order.
	/// </summary>
	private Queue<SequenceItem> m_functionSequenceQueue = new Queue<SequenceItem>();

	private SequenceItem m_currentFunctionSequence;

	private float m_functionSequenceTimer;

	/// <summary>
	/// The current item ends once elapsed time exceeds its duration, and the next item starts in
	/// the same frame with the timer at zero. Leftover time is dropped: a 1 s item that ends at
	/// 1.03 s starts the next one at 0, not at 0.03.
	/// </summary>
	public void Update()
	{
		if (m_currentFunctionSequence != null)
		{
			m_functionSequenceTimer += Time.deltaTime;
			if (m_currentFunctionSequence.duration < m_functionSequenceTimer)
			{
				m_functionSequenceTimer = 0f;
				if (m_currentFunctionSequence.endFunc != null)
				{
					m_currentFunctionSequence.endFunc();
				}
				m_currentFunctionSequence = null;
				if (m_functionSequenceQueue.Count > 0)
				{
					m_currentFunctionSequence = m_functionSequenceQueue.Dequeue();
					if (m_currentFunctionSequence.startFunc != null)
					{
						m_currentFunctionSequence.startFunc();
					}
				}
			}
		}
	}

	/// <summary>
	/// An item starts at once when nothing is running; otherwise it waits in the queue.
	/// </summary>
	public void Queue(SequenceItem sequence)
	{
		if (m_currentFunctionSequence == null)
		{
			m_currentFunctionSequence = sequence;
			if (m_currentFunctionSequence.startFunc != null)
			{
				m_currentFunctionSequence.startFunc();
			}
			m_functionSequenceTimer = 0f;
		}
		else
		{
			m_functionSequenceQueue.Enqueue(sequence);
		}
	}
}
