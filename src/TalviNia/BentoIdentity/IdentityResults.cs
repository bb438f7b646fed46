namespace TalviNia.BentoIdentity
{
	/// <summary>
	/// The auth data of an identity to link or switch to.
	/// </summary>
	public class IdentityAuthData
	{
	}

	/// <summary>
	/// How an identity flow operation ended.
	/// </summary>
	public class IdentityFlowResult
	{
	}

	/// <summary>
	/// How an identity login ended.
	/// </summary>
	public class IdentityLoginResult
	{
	}

	/// <summary>
	/// How linking an identity to the account ended.
	/// </summary>
	public class IdentityLinkResult
	{
	}

	/// <summary>
	/// How switching to another identity ended.
	/// </summary>
	public class IdentitySwitchResult
	{
	}

	/// <summary>
	/// How inviting friends through an identity ended.
	/// </summary>
	public class IdentityInviteResult
	{
	}

	/// <summary>
	/// How an identity logout ended.
	/// </summary>
	public class IdentityLogoutResult
	{
	}

	/// <summary>
	/// How unlinking an identity from the account ended.
	/// </summary>
	public class IdentityUnlinkResult
	{
	}
}
