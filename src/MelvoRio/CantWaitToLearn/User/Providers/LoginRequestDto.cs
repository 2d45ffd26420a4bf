/*
 * Carries the email and password from a login form into the body sent to the login endpoint.
 */
using _UkraineMath.Scripts.Login.Model;

namespace MelvoRio.CantWaitToLearn.User.Providers {
	public class LoginRequestDto {
		public string email { get; set; }

		public string password { get; set; }
		
		public static LoginRequestDto createFromLoginModel(LoginFormModel model) {
			return new LoginRequestDto { email = model.Email, password = model.Password };
		}
	}
}
