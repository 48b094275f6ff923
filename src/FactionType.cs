/// <summary>
/// None is 0: FactionRelationshipSystemSO skips it when it pairs the factions.
/// </summary>
public enum FactionType
{
    None,
    Citizen,
    RehabCenter,
    VolunteerOrg,
    PublicSector,
    LocalPower,
    Unknown
}
