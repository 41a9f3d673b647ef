/*
 * Creates a Commander over the shared ApiClient for a ready session, and refuses any session whose
 * CanCreateCommander flag is false.
 */
using System;

namespace Talredex.Client.Login;

public sealed class TalredexCommanderFactory : ITalredexCommanderFactory
{
  readonly ApiClient apiClient;

  public TalredexCommanderFactory(ApiClient apiClient)
  {
    this.apiClient = apiClient;
  }

  public Commander Create(TalredexReadySession session)
  {
    // Throws before construction, so no Commander ever exists for such a session.
    if (!session.CanCreateCommander)
      throw new InvalidOperationException(
        "Commander requires a single-organisation session. Choose an organisation-scoped context before creating one.");

    return new Commander(apiClient, session);
  }
}
