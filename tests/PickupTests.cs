/*
 * Checks the pickup trigger through Scene: it follows the arrow, a coin pays one, plays effects
 * and flies to its target, a power-up box spawns one power-up, and other colliders change nothing.
 */
using UnityEngine;
using Xunit;

public class PickupTests : SceneTest
{
	[Fact]
	public void TriggerFollowsTheArrow ()
	{
		Scene.arrow.transform.position = new Vector3 (2, 5, 0);
		Scene.Step ();

		// Assert.Equal uses Vector3.Equals, so positions within 1e-5 count as equal.
		Assert.Equal (Scene.arrow.transform.position, Scene.trigger.transform.position);
	}

	[Fact]
	public void CoinPaysOneAndFliesToItsTarget ()
	{
		Scene.Step ();
		Scene.Collide (Scene.coin);

		Assert.Equal (1, Scores.Currency);
		Assert.Equal (Scene.coin.transform.position, Scene.particles.transform.position);
		// Transform.forward normalizes what it is given, so the expected facing is the normalized
		// coin-to-arrow direction.
		Assert.Equal ((Scene.arrow.transform.position - Scene.coin.transform.position).normalized, Scene.particles.transform.forward);
		Assert.True (Scene.particles.isPlaying);
		Assert.True (Scene.trigger.GetComponent<AudioSource> ().isPlaying);

		Scene.Wait (1);
		Assert.Equal (Scene.coinTarget.transform.position, Scene.coin.transform.position);
		Assert.False (Scene.coin.activeSelf);
	}

	[Fact]
	public void PowerUpBoxSpawnsOnePowerUpAndIsDeactivated ()
	{
		Scene.Step ();
		Scene.Collide (Scene.powerUpBox);

		Assert.Single (Scene.powerUps, powerUp => powerUp.activeSelf);
		Assert.False (Scene.powerUpBox.activeSelf);
		Assert.True (Scene.particles.isPlaying);
		Assert.True (Scene.trigger.GetComponent<AudioSource> ().isPlaying);
	}

	[Fact]
	public void OtherObjectsChangeNothing ()
	{
		// A new GameObject joins Engine.objects at once, so the rock is in the scene before the
		// step.
		var rock = new GameObject ("Rock");
		rock.AddComponent<Collider2D> ();
		Scene.Step ();
		Scene.Collide (rock);

		Assert.Equal (0, Scores.Currency);
		Assert.False (Scene.particles.isPlaying);
		Assert.True (rock.activeSelf);
	}
}
