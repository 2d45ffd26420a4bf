/*
 * Plain data holders for remote user, profile, progress and token payloads; each class has only
 * get/set properties and no behavior.
 */
using UnityEngine;

public class UserProgressSaveRequest
{
    public string UserId { get; set; }
    public string Progress { get; set; }
    public string Programme { get; set; }
}

/// <summary>
/// Carries progress as separate math and reading strings, whereas the save request carries one
/// Progress string paired with a Programme name.
/// </summary>
public class UserProgressGetRequest
{
    public string UserId { get; set; }

    public string mathProgress { get; set; }
    public string readingProgress { get; set; }
}


public class UserCreateDTO
{
    public string Uuid { get; set; }
    public string Email { get; set; }
    public string Password { get; set; }
    public string Role { get; set; }
    public string Username { get; set; }
    public string Code { get; set; }
}

/// <summary>
/// Every property is a string except age, and enrollments is also a single string.
/// </summary>
public class ProfileDTO
{
    public string uuid { get; set; }
    public string agreement { get; set; }
    public string name { get; set; }
    public int age { get; set; }
    public string gender { get; set; }
    public string avatarId { get; set; }
    public string playingPlace { get; set; }
    public string StartingProgramme { get; set; }
    public string StartingGrade { get; set; }
    public string enrollments { get; set; }
}

public class RemoteUserUuidDTO
{
    public string uuid { get; set; }
}

public class TokenDTO
{
    public string token { get; set; }
}
