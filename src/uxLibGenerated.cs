//Marker
internal class uxAssemblyMarker_0 { }
