/*
 * Holds one user's id, join date, session start, purchase count and free-form properties. The test
 * constructor takes each value directly, while the other stamps the session start and loads id,
 * join date and purchase count from PlayerPrefs, writing them back so later sessions reuse them.
 * Returning is true once the stored join date differs from the current session start.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace PelreTor
{	
	public class User
	{
		// Properties that are immutable and don't vary durring app session.
		public readonly string Id;
		public readonly DateTime JoinDate;
		public readonly DateTime SessionStart;
		
		// Properties that are mutable and can vary durring app session.
		public Dictionary<string,object> Properties;
		public int PurchaseCount;

		// Testing constructor that can handle every argument seperately for dependency injection.
		public User(string id, DateTime joinDate, DateTime sessionStart, int purchaseCount,
					Dictionary<string,object> properties = null)
		{
			if (properties == null) {
				properties = new Dictionary<string, object>();
			}

			SessionStart = sessionStart;
			Id = id;
			JoinDate = joinDate;
			Properties = properties;
			PurchaseCount = purchaseCount;
		}

		public User (int purchaseCount, Dictionary<string,object> properties = null)
		{
			// Obtain nescessary immutable values from the system.
			if (properties == null) {
				properties = new Dictionary<string, object>();
			}

			// The ToString and Parse round trip drops sub-second precision, so on a first run it
			// equals the join date parsed back from the same string.
			SessionStart = DateTime.Parse((DateTime.Now).ToString());
			Properties = properties;
			GetOrGenerateUserData (SessionStart, out Id, out JoinDate, out PurchaseCount);
		}		

		void GetOrGenerateUserData(DateTime sessionStart, out string userId, out DateTime joinDate, out int purchaseCount)
		{
			// GenerateUserId runs even when an id is stored, and its result is kept only if none
			// is.
			userId = PlayerPrefs.GetString("SwrveId", GenerateUserId());
			PlayerPrefs.SetString("SwrveId", userId);
			
			joinDate = DateTime.Parse( PlayerPrefs.GetString("JoinDate", sessionStart.ToString()) );
			PlayerPrefs.SetString("JoinDate", joinDate.ToString());

			purchaseCount = PlayerPrefs.GetInt("PurchaseCount");
			PlayerPrefs.SetInt("PurchaseCount", purchaseCount);
		}

		public bool Returning { get {return SessionStart != JoinDate;} }

		static string GenerateUserId()
		{
			RandomNumberGenerator rng = RandomNumberGenerator.Create();
			var rndBytes = new byte[4]; rng.GetNonZeroBytes (rndBytes);
			Int32 randomInt = 0;
			// Bytes 1,2,3,4 give 0x01020304, which is 16909060; a first byte of 128 or more makes
			// the value negative.
			for(int i=0; i<rndBytes.Length; ++i) randomInt = (randomInt << 8) + rndBytes[i];
			return SystemInfo.deviceUniqueIdentifier + "." + randomInt.ToString();
		}

	}
}
