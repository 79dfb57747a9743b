/*
 * Bodies the UI sends to the API to sign in, register, create and delete users, plus the user row
 * it reads back; names and passwords start empty rather than null, and every request but
 * DeleteUserRequest marks them Required.
 */
using System.ComponentModel.DataAnnotations;
using GalaretkaManagerShared.Enums;

namespace GalaretkaManagerShared.V1_0.Models
{
    public class UserTokenRequest
    {
        [Required]
        public string UserName { get; set; } = string.Empty;

        [Required]
        public string Password { get; set; } = string.Empty;
    }

    public class RegisterUserRequest
    {
        [Required]
        public string UserName { get; set; } = string.Empty;

        [Required]
        public string Password { get; set; } = string.Empty;
    }

    public class CreateUserRequest
    {
        [Required]
        public string UserName { get; set; } = string.Empty;

        [Required]
        public string Password { get; set; } = string.Empty;

        /// <summary>
        /// Left unset, Role is Normal, the enum's first member.
        /// </summary>
        public UserRole Role { get; set; }
    }

    public class DeleteUserRequest
    {
        public string UserName { get; set; } = string.Empty;
    }

    public class UserDto
    {
        public string Name { get; set; } = string.Empty;

        public UserRole Role { get; set; }
    }
}
