/*
 * Flow layer over an IIdentity. Every operation takes the identity to act on and reports one
 * IdentityFlowResult type through its callback.
 */
using System;
using online.common.services.accounts;

namespace TalviNia.BentoIdentity
{
	public interface IIdentityFlow
	{
		void Login(IIdentity identity, Action<IdentityFlowResult> onComplete);
		void Link(IIdentity identity, Action<IdentityFlowResult> onComplete, IdentityAuthData identityAuthData, bool allowMove);
		/// <summary>
		/// Resolve alone has no IIdentity counterpart and takes a LinkExternalIdentityResponse with
		/// the auth data.
		/// </summary>
		void Resolve(IIdentity identity, Action<IdentityFlowResult> onComplete, IdentityAuthData identityAuthData, LinkExternalIdentityResponse resp);
		void Invite(IIdentity identity, Action<IdentityFlowResult> onComplete);
		void Logout(IIdentity identity, Action<IdentityFlowResult> onComplete);
		void Unlink(IIdentity identity, Action<IdentityFlowResult> onComplete);
	}
}
