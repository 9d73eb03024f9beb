/*
 * Checks, each within a fresh Run, that Singlet returns the scene's UpdateManager and builds a
 * Store only when first accessed, and that NotificationCenter delivers a post once per observer
 * despite a duplicate registration, skips a destroyed observer and stops after Clear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The rules of the game's own base classes that can break on their own.</summary>
public class OwnClassTests
{
	public class Listener : MonoBehaviour
	{
		public readonly List<Notification> received = new List<Notification>();

		/// <summary>
		/// Reached by name through the "Ping" string passed to AddObserver; keeps each delivery so
		/// the test can count them.
		/// </summary>
		void Ping(Notification n)
		{
			received.Add(n);
		}
	}

	[Fact]
	public void SingletFindsTheSceneObjectAndCreatesOneOnlyWhenAsked()
	{
		using (Run run = new Run())
		{
			run.Wait(0.1f);
			UpdateManager inScene = GameObject.Find("UpdateManager").GetComponent<UpdateManager>();
			Assert.True(Singlet<UpdateManager>.IsReady());
			Assert.Same(inScene, Singlet<UpdateManager>.Instance);

			Assert.False(Singlet<Store>.IsReady());
			Store made = Singlet<Store>.Instance;
			Assert.Equal("Store", made.name);
			Assert.True(Singlet<Store>.IsReady());
		}
	}

	[Fact]
	public void NotificationsReachLiveObserversWithTheirDataUntilCleared()
	{
		using (Run run = new Run())
		{
			Listener a = new GameObject("a").AddComponent<Listener>();
			Listener gone = new GameObject("gone").AddComponent<Listener>();
			NotificationCenter center = NotificationCenter.DefaultCenter;
			center.AddObserver(a, "Ping");
			// A duplicate registration; Assert.Single below still expects a single delivery.
			center.AddObserver(a, "Ping");
			center.AddObserver(gone, "Ping");
			Object.DestroyImmediate(gone.gameObject);

			center.PostNotification(a, "Ping", new Hashtable { { "x", 3f } });
			Assert.Single(a.received);
			Assert.Equal(3f, a.received[0].data["x"]);
			Assert.Empty(gone.received);

			center.Clear();
			center.PostNotification(a, "Ping");
			// Still one entry, the one posted before Clear.
			Assert.Single(a.received);
			Assert.False(center.IsObserving(a, "Ping"));
		}
	}
}
