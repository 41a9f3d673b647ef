
/*
 * Names one payday super run plus the format and purpose of the artifact wanted.
 */
namespace Talredex.Super;

public record GeneratePaydaySuperArtifactCommand(
    Guid MessageGuid,
    Guid PaydaySuperRunGuid,
    PaydaySuperArtifactFormat Format,
    PaydaySuperArtifactPurpose Purpose
) : ICommand;
