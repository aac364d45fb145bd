/*
 * Lifecycle the service host drives: start, stop, pause and continue.
 */
namespace UConnector.Server {
	public interface IShelvedService {
		void Start();

		void Stop();

		void Pause();

		void Continue();
	}
}
