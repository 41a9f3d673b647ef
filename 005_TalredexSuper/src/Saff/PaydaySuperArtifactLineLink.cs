namespace Talredex.Super.Saff;

/// <summary>Links a pay run employee line to a row of the uploaded SAFF file and the amount on that row.</summary>
public record PaydaySuperArtifactLineLink(int RunLineEmployeeId, int RowNumber, decimal LineAmount);
