/*
 * Keeps a shared static table of bucket slots, where null means free and a BucketItem means
 * reserved; callers check, reserve and release slots by index.
 */
using System;
using System.Collections.Generic;
using Godot;

public partial class BucketReservation : Node {
	private static List<BucketItem> reservationList = new List<BucketItem>();

	public static void Clear() {
		reservationList.Clear();
	}

	public static bool isBucketAvailable(int bucketIndex) {
		if (bucketIndex < 0 || bucketIndex >= reservationList.Count) {
			GD.PrintErr("Unexpected bucket index: ", bucketIndex);
			return false;
		}

		return reservationList[bucketIndex] == null;
	}

	/// <summary>
	/// Expects an index already in range; a taken slot stays unchanged and false is returned.
	/// </summary>
	public static bool AttemptReserveBucket(int bucketIndex, BucketItem bucketItem) {
		if (reservationList[bucketIndex] != null) {
			return false;
		}

		reservationList[bucketIndex] = bucketItem;

		return true;
	}

	public static void ReleaseBucket(int bucketIndex) {
		reservationList[bucketIndex] = null;
	}

	/// <summary>
	/// Only grows the table: new slots start free, and existing reservations are repositioned from
	/// the new board data.
	/// </summary>
	internal static void ChangeSize(int bucketCount, PachinkoData pachinkoData) {
		// Go through existing
		for (int i = 0; i < reservationList.Count; i++) {
			if (reservationList[i] != null) {
				reservationList[i].SetPositionFromBucket(pachinkoData);
			}
		}

		// Add more nulls
		for (int i = reservationList.Count; i < bucketCount; i++) {
			reservationList.Add(null);
		}
	}
}
