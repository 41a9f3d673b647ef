/*
 * Defines the Category and Priority values taken by the logging facade's Log overloads.
 */
namespace Yummy.Logging;

public enum Category
{
    Debug,
    Exception,
    Info,
    Warn,
    Fatal
}

public enum Priority
{
    None,
    High,
    Medium,
    Low
}
