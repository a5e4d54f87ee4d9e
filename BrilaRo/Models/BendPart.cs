/*
 * Holds a bend part's images, tool setups, production steps, comment and whether it can be
 * produced. MachineProxy reads Id and IsProducible from it and hands the whole object to the data
 * manager cache. All values are set once by the constructor.
 */
using System.Collections.Generic;

namespace BrilaRo.Models
{
	public class BendPart
	{
		public BendPart(string id, byte[] img3D, byte[] img2D, List<List<ToolStationSetup>> toolSetups, List<ProductionStep> bendProcess, string comment, bool isProducible)
		{
			Id = id;
			Image3D = img3D;
			Image2D = img2D;
			ToolSetups = toolSetups;
			BendProcess = bendProcess;
            Comment = comment;
			IsProducible = isProducible;
		}

		public string Id { get; private set; }
		public bool IsProducible { get; private set; }
		public byte[] Image3D { get; private set; }
		public byte[] Image2D { get; private set; }
		public List<List<ToolStationSetup>> ToolSetups { get; private set; }
		public List<ProductionStep> BendProcess { get; private set; }
        public string Comment { get; private set; }
    }
}
