namespace Yummy.Picking;

public class Team
{
    /// <summary>
    /// Initializes a new instance of the <see cref="Team"/> class.
    /// </summary>
    /// <param name="teamId">The team identifier.</param>
    /// <param name="date">The team date.</param>
    /// <param name="locationId">The location identifier.</param>
    /// <param name="employees">The array of employee identifiers.</param>
    public Team(int teamId, DateTime date, int locationId, int[] employees)
    {
        TeamId = teamId;
        Date = date;
        LocationId = locationId;
        Employees = employees;
    }

    public int TeamId { get; private set; }
    public DateTime Date { get; private set; }
    public int LocationId { get; private set; }
    public int[] Employees { get; private set; }

    public void AddEmployee(int employeeId)
    {
        if (!Employees.Contains(employeeId))
        {
            // A new array replaces Employees, so the array passed to the constructor is never
            // modified. Adding an id already present does nothing.
            var x = new List<int>(Employees);
            x.Add(employeeId);
            Employees = x.ToArray();
        }
    }

    public void RemoveEmployee(int employeeId)
    {
        if (Employees.Contains(employeeId))
        {
            var x = new List<int>(Employees);
            // List.Remove drops only the first occurrence, so a duplicate from the constructor
            // remains.
            x.Remove(employeeId);
            Employees = x.ToArray();
        }
    }
}

public class TeamMember
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TeamMember"/> class.
    /// </summary>
    /// <param name="teamId">The team identifier.</param>
    /// <param name="date">The team date.</param>
    /// <param name="locationId">The location identifier.</param>
    /// <param name="employeeId">The employee identifier.</param>
    public TeamMember(int teamId, DateTime date, int locationId, int employeeId)
    {
        TeamId = teamId;
        Date = date;
        LocationId = locationId;
        EmployeeId = employeeId;
    }

    public int TeamId { get; private set; }
    public DateTime Date { get; private set; }
    public int LocationId { get; private set; }
    public int EmployeeId { get; private set; }

    public static IEnumerable<Team> AssembleTeams(IEnumerable<TeamMember> entries)
    {
        return entries
            .GroupBy(a => (a.TeamId, a.LocationId, a.Date))
            .Select(a => new Team(a.Key.TeamId, a.Key.Date, a.Key.LocationId, a.Select(b => b.EmployeeId).ToArray()));
    }

    public static IEnumerable<TeamMember> DisassembleTeams(IEnumerable<Team> entries)
    {
        var results = new List<TeamMember>();
        foreach (var team in entries)
        {
            foreach (var employeeId in team.Employees)
            {
                results.Add(new TeamMember(team.TeamId, team.Date, team.LocationId, employeeId));
            }
        }
        return results;
    }

    public static IEnumerable<TeamMember> DisassembleTeam(Team entry)
    {
        // ToArray takes a snapshot, so later changes to Employees do not affect the returned rows.
        return entry.Employees.Select(a => new TeamMember(entry.TeamId, entry.Date, entry.LocationId, a)).ToArray();
    }
}
