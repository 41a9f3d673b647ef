/*
 * Current marked-content kind: uninitialized, text, link, or artifact.
 */
namespace ibex4.renderer
{
	enum EMarkedContentState
	{
		Uninitialized,
		Text,
		Link,
		Artifact
	}
}
