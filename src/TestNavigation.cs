/*
 * Sends a NavMeshAgent back and forth between two targets, switching destination each time more
 * than 6 seconds of frame time have built up. target1 is true while the agent heads for the first
 * target.
 */
using UnityEngine;

public class TestNavigation : MonoBehaviour
{
	public Transform target;
	public Transform target2;
	NavMeshAgent agent;
	float time;
	bool target1;
	void Awake()
	{
		agent = GetComponent<NavMeshAgent>();
	}

	// Use this for initialization
	void Start()
	{
		time = 0.0f;
		target1 = true;
		agent.SetDestination(target.position);
	}

	// Update is called once per frame
	void Update()
	{
		time += Time.deltaTime;
		if (time > 6.0f)
		{
			time = 0.0f;
			if (!target1)
			{
				target1 = true;
				agent.SetDestination(target.position);
			}
			else
			{
				target1 = false;
				agent.SetDestination(target2.position);
			}
		}
	}
}
