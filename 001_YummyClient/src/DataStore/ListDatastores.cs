/*
 * Pairs of stores for four reference lists: a SQLite datastore keeping each list as JSON records
 * under its type name, and an in-memory store, each pair built with the same key selector so both
 * index an item alike.
 */
using Yummy.List;
using Yummy.Logging;

namespace Yummy.Client.DataStore;

public class FruitSizeDataStore(string fullPath, ILoggerFacade logger) : SqliteBasicDatastore<FruitSize, string>(fullPath, logger, a => a.Id) { }

public class FruitSizeMemoryStore() : BasicMemoryStore<FruitSize, string>(a => a.Id) { }

/// <summary>
/// PunnetType is the one list here keyed by PunnetTypeId rather than Id.
/// </summary>
public class PunnetTypeDataStore(string fullPath, ILoggerFacade logger) : SqliteBasicDatastore<PunnetType, int>(fullPath, logger, a => a.PunnetTypeId) { }

public class PunnetTypeMemoryStore() : BasicMemoryStore<PunnetType, int>(a => a.PunnetTypeId) { }

public class FruitGradeDataStore(string fullPath, ILoggerFacade logger) : SqliteBasicDatastore<FruitGrade, int>(fullPath, logger, a => a.Id) { }

public class FruitGradeMemoryStore() : BasicMemoryStore<FruitGrade, int>(a => a.Id) { }

public class ActivitiesDatastore(string fullPath, ILoggerFacade logger) : SqliteBasicDatastore<Yummy.Work.TimesheetActivity, int>(fullPath, logger, a => a.Id) { }

public class ActivitiesMemoryStore() : BasicMemoryStore<Yummy.Work.TimesheetActivity, int>(a => a.Id) { }
