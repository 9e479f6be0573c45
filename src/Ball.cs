/*
 * The player's ball: game modes give it impulses and burn states, and it reports ground touches to
 * the current game mode. Its direction, 1 or -1, is set from outside and signs the x of later
 * impulses. Burning is simply the fire object's active state, and UIManager's bloom is toggled
 * only when that state really changes.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
	[System.Serializable]
	public class EditorReferences
	{
		public GameObject fire;
		public GameObject softFire;
	}

	[SerializeField]
	public EditorReferences references = new EditorReferences();

	private int direction = 1;

	public bool IsBurning { get { return references.fire.activeSelf; } }

	public void FirstImpulse(Vector2 force)
	{
		GetComponent<Rigidbody2D>().velocity = force;
	}

	// The new velocity comes from the force alone, its x toward the current direction.
	public void AddImpulse(Vector2 force)
	{
		Rigidbody2D body = GetComponent<Rigidbody2D>();
		body.velocity = Vector2.zero;
		// Example: force (2, 6) with direction -1 gives an impulse of (-2, 6).
		body.AddForce(new Vector2(force.x * direction, force.y), ForceMode2D.Impulse);
	}

	public void UpdateBallDirection(int d)
	{
		direction = d;
	}

	public void StartBurn()
	{
		if (IsBurning)
			return;

		references.fire.SetActive(true);
		UIManager.instance.Bloom(true);
	}

	public void StopBurn()
	{
		if (!IsBurning)
			return;

		references.fire.SetActive(false);
		UIManager.instance.Bloom(false);
	}

	public void SoftBurn()
	{
		references.softFire.SetActive(true);
	}

	public void StopSoftBurn()
	{
		references.softFire.SetActive(false);
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject.CompareTag("Ground"))
			GameManager.instance.CurrentGameMode.OnTouchGround(this);
	}
}
