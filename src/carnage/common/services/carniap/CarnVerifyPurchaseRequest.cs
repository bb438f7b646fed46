/*
 * Authenticated body for POST /carnage/iap/verify, pairing the client's purchase type with an
 * array of purchase requests.
 */
using online.common;
using online.common.services.iap;
using System;

namespace carnage.common.services.carniap
{
	[RhRoute("/carnage/iap/verify", "POST")]
	[RhAuthenticated]
	[Serializable]
	public class CarnVerifyPurchaseRequest
	{
		public PurchaseClientType purchaseClientType { get; set; }

		public PurchaseRequest[] requests { get; set; }
	}
}
