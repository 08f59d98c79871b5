// Stand-in of NetworkInterpolatedTransform from Unity's networking example: keeps the states the owner sends and shows the object a little in the past.
using UnityEngine;

public class NetworkInterpolatedTransform : MonoBehaviour
{
	public double interpolationBackTime = 0.1;

	struct State
	{
		public double timestamp;
		public Vector3 pos;
		public Quaternion rot;
	}

	// Newest first.
	State[] m_BufferedState = new State[20];
	int m_TimestampCount;

	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		if (stream.isWriting)
		{
			Vector3 pos = transform.localPosition;
			Quaternion rot = transform.localRotation;
			stream.Serialize(ref pos);
			stream.Serialize(ref rot);
		}
		else
		{
			Vector3 pos = Vector3.zero;
			Quaternion rot = Quaternion.identity;
			stream.Serialize(ref pos);
			stream.Serialize(ref rot);

			for (int i = m_BufferedState.Length - 1; i >= 1; i--)
				m_BufferedState[i] = m_BufferedState[i - 1];

			State state;
			state.timestamp = info.timestamp;
			state.pos = pos;
			state.rot = rot;
			m_BufferedState[0] = state;

			m_TimestampCount = Mathf.Min(m_TimestampCount + 1, m_BufferedState.Length);
		}
	}

	void Update()
	{
		if (m_TimestampCount == 0)
			return;

		double currentTime = Network.time;
		double interpolationTime = currentTime - interpolationBackTime;

		if (m_BufferedState[0].timestamp > interpolationTime)
		{
			for (int i = 0; i < m_TimestampCount; i++)
			{
				if (m_BufferedState[i].timestamp <= interpolationTime || i == m_TimestampCount - 1)
				{
					State rhs = m_BufferedState[Mathf.Max(i - 1, 0)];
					State lhs = m_BufferedState[i];

					double length = rhs.timestamp - lhs.timestamp;
					float t = 0f;
					if (length > 0.0001)
						t = (float)((interpolationTime - lhs.timestamp) / length);

					transform.localPosition = Vector3.Lerp(lhs.pos, rhs.pos, t);
					transform.localRotation = Quaternion.Slerp(lhs.rot, rhs.rot, t);
					return;
				}
			}
		}
		else
		{
			State latest = m_BufferedState[0];
			transform.localPosition = latest.pos;
			transform.localRotation = latest.rot;
		}
	}
}
