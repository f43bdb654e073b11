/*
 * Authorization contract: an async check, a synchronous credential attempt and the last error
 * text.
 */
using System;
using System.Threading.Tasks;

namespace TorleMex.Mobile.Shared
{
	public interface IAuthorizer
	{
		Task<Returned<bool>> IsAuthorized();
		bool Authorize (string username, string password);
		String LastError{ get; }
	}
}
