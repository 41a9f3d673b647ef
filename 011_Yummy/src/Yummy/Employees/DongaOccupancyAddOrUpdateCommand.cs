/*
 * A command that carries one DongaOccupancyRecord to be added or updated. Unlike Id, the fifth
 * Envelope.Create argument is a new Guid on every Envelop call, so enveloping the same command
 * twice gives different values.
 */
using System;
using Yummy.Types;

namespace Yummy.Employees;

    public class DongaOccupancyAddOrUpdateCommand : IYummyCommand
    {
        
        public Guid Id { get; private set; }
        public DongaOccupancyRecord Record { get; private set; }
        public DongaOccupancyAddOrUpdateCommand(Guid id, DongaOccupancyRecord record)
        {
            Id = id;
            this.Record = record;
        }
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<DongaOccupancyAddOrUpdateCommand>.Create(this, orgCode, username, stationName, Guid.NewGuid());
        }
    }
