/*
 * Fetches lobby data by name; the single-name call is obsolete in favour of the batch lookup that
 * takes an array of names.
 */
using System;

using online.client.bootstrap;

namespace online.client.services.cms.lobby
{
    public interface ILobbyClient
    {
		[Obsolete("Use the more generic version GetLobbiesByNameRequest")]
		IServiceRequest<common.services.cms.lobby.FullLobbyDto> GetLobbyByName(string name);
		IServiceRequest<common.services.cms.lobby.GetLobbiesByNameResponse> GetLobbiesByName(string[] names);
    }
}
