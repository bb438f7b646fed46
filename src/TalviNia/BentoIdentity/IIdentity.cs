/*
 * Identity session contract: three state queries, then six operations that report their outcome
 * asynchronously through a result-specific callback instead of a return value.
 */
using System;

namespace TalviNia.BentoIdentity
{
	public interface IIdentity
	{
		bool IsLoggedIn();
		bool IsAuthenticatedLoggedIn();
		bool IsLinked();

		void Login(Action<IdentityLoginResult> onComplete);
		void Link(Action<IdentityLinkResult> onComplete, IdentityAuthData identityAuthData, bool allowMove);
		void Switch(Action<IdentitySwitchResult> onComplete, IdentityAuthData identityAuthData);
		void Invite(Action<IdentityInviteResult> onComplete);
		void Logout(Action<IdentityLogoutResult> onComplete);
		void Unlink(Action<IdentityUnlinkResult> onComplete);
	}
}
