/*
 * Carries the five string fields used to create a user, password in plain form.
 */
namespace Talredex.Identity;

public record CreateUserCommand(
    string Username,
    string Email,
    string PhoneNumber,
    string DisplayName,
    string Password
    );
