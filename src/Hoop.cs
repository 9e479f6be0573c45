/*
 * One pooled basket. Its three colliders are normally switched together; only the border goes off
 * alone, when the hoop starts to leave. A rim collision marks the basket as touched. The first
 * ball to enter the net trigger after ResetHoop scores it, just once, and is reported to
 * GameManager with swish true if the rim was not touched. IsHoopActive marks the hoop as taken for
 * HoopsManager's pool.
 */
using UnityEngine;

public class Hoop : MonoBehaviour
{
	[System.Serializable]
	public class EditorReferences
	{
		public Collider2D borderCollider;
		public Collider2D rimCollider;
		public Collider2D netTrigger;
		public Joint2D netJoint;
		public GameObject fire;
		public GameObject swishEffect;
	}

	[SerializeField]
	public EditorReferences references = new EditorReferences();

	public bool IsHoopActive { get; set; }

	private bool scored;
	private bool rimTouched;
	private GameObject hoopCollider;

	// A fresh basket: not scored, rim untouched.
	public void ResetHoop()
	{
		// Without this reset, a reused hoop would stay marked as scored and ignore every later
		// ball.
		scored = false;
		rimTouched = false;
		IsHoopActive = true;
		EnableColliders(true);
		references.netJoint.enabled = true;
		references.fire.SetActive(false);
		references.swishEffect.SetActive(false);
	}

	public void SetHoopCollider(GameObject netCollider)
	{
		hoopCollider = netCollider;
	}

	public void RemoveHoopCollider()
	{
		hoopCollider = null;
	}

	public void EnableColliders(bool state)
	{
		references.borderCollider.enabled = state;
		references.rimCollider.enabled = state;
		references.netTrigger.enabled = state;
	}

	public void DisableBorderCollider()
	{
		references.borderCollider.enabled = false;
	}

	public void DisableJointPhysics()
	{
		references.netJoint.enabled = false;
	}

	public void Burn()
	{
		references.fire.SetActive(true);
	}

	public void StopBurn()
	{
		references.fire.SetActive(false);
	}

	public void Swish()
	{
		references.swishEffect.SetActive(true);
	}

	// The rim.
	private void OnCollisionEnter2D(Collision2D collision)
	{
		// Any collision sets this, whatever hit the hoop, and only ResetHoop clears it.
		rimTouched = true;
	}

	// A swish is a basket that never touched the rim.
	private void OnTriggerEnter2D(Collider2D other)
	{
		Ball ball = other.GetComponent<Ball>();
		if (ball && !scored)
		{
			scored = true;
			GameManager.instance.OnBallEnterHoop(ball, this, !rimTouched);
		}
	}
}
