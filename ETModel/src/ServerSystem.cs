/*
 * Server start and shutdown contracts whose Run returns an awaitable ETTask.
 */
using System;

namespace ETModel
{
	public interface IServerStartSystem
	{
		Type Type();
		ETTask Run(object o);
	}
	public interface IServerShutDownSystem
	{
		Type Type();
		ETTask Run(object o);
	}
}
