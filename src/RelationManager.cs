using System.Collections.Generic;
using online.common.services.relation;

/// <summary>
/// The user's relations to other users (friends, blacklist, groups), as the player start gave
/// them.
/// </summary>
public class RelationManager : Singleton<RelationManager>
{
    public List<RelationDTO> Relations = new List<RelationDTO>();

    public void StartManager(RelationGetAllResponse response)
    {
        Relations = new List<RelationDTO>(response.relations ?? new RelationDTO[0]);
    }
}
