using UnityEngine;
using System.Collections;

// Boss health bar: fills up when created, then follows the boss's health
public class BossHPGUI : MonoBehaviour
{
	public Transform healthBar;          // scaled on x by the shown health (0..1)
	public float fillDuration = 1.0f;
	public float followSpeed = 1.0f;     // health fraction per second the bar catches up with

	public EnemyLite boss;
	public float healthPercent = 0f;     // what the bar shows
	public bool isReady = false;

	protected Vector3 barScale = Vector3.one;
	protected bool barScaleKept = false;

	public IEnumerator CreateHealthBar(EnemyLite enemy)
	{
		boss = enemy;
		isReady = false;
		healthPercent = 0f;
		UpdateBar();

		float t = 0f;
		while (t < fillDuration)
		{
			t += Time.deltaTime;
			float target = boss ? boss.GetHealthPercent() : 0f;
			healthPercent = Mathf.Lerp(0f, target, fillDuration > 0 ? t / fillDuration : 1f);
			UpdateBar();
			yield return null;
		}

		healthPercent = boss ? boss.GetHealthPercent() : 0f;
		UpdateBar();
		isReady = true;
	}

	void Update()
	{
		if (!isReady)
			return;

		float target = boss ? boss.GetHealthPercent() : 0f;
		healthPercent = Mathf.MoveTowards(healthPercent, target, followSpeed * Time.deltaTime);
		UpdateBar();

		if (!boss && healthPercent <= 0f)
			Destroy(gameObject);
	}

	protected void UpdateBar()
	{
		if (!healthBar)
			return;
		if (!barScaleKept)
		{
			barScale = healthBar.localScale;
			barScaleKept = true;
		}
		healthBar.localScale = new Vector3(barScale.x * Mathf.Clamp01(healthPercent), barScale.y, barScale.z);
	}
}
