/*
 * Looks up a version and an installer string by organisation code and application name; either
 * result can be null.
 */
using System;
using System.Threading.Tasks;
using Yummy.Types;

namespace Yummy.Central;

public interface IAutoUpdateQuery
{

	Task<Version?> GetCurrentVersionAsync(string organisationCode, string applicationName);

	Task<string?> GetInstallerAsync(string organisationCode, string applicationName);
}
