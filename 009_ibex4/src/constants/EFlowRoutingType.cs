namespace ibex4.constants
{
	/// <summary>
	/// Whether content is routed into an fo:flow or an fo:static-content.
	/// </summary>
	internal enum EFlowRoutingType
	{
		fo_flow, fo_static_content
	}
}
