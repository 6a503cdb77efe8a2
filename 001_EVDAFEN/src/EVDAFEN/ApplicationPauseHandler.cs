/*
 * Callback signature given true when the application pauses and false when it resumes.
 */
namespace EVDAFEN
{
	public delegate void ApplicationPauseHandler( bool pOnPause );
}
