namespace MaintServDesk
{

    /// <summary>
    /// Class resposable for calling 
    /// Pridavex.ServiceDesk.rCreateServiceDesk
    /// when a WorkBench published desk is request.
    /// </summary>
    public class CreateDeskEndpoint : Hermes.TransactionPluginBase
    {
        #region Data
        /// <summary>
        /// Partition scope
        /// </summary>
        private decimal PartitionId;
        /// <summary>
        /// Desk name which will be published.
        /// </summary>
        private string DeskName;
        #endregion

        #region Overrides
        /// <summary>
        /// Will be invoked by the Hermes engine to initialize the transaction. 
        /// </summary>
        public override bool Initialize()
        {
            // The request data is expected as "partition|deskName"; a missing second field makes
            // Data[1] throw, and a non-numeric first field makes decimal.Parse throw.
            string[] Data = this.hermes.MTTransaction.Request.Data.Split('|');
            PartitionId = decimal.Parse(Data[0]);
            DeskName = Data[1];

            return base.Initialize();
        }

        /// <summary>
        /// Will be invoked by the Hermes engine to process the transaction request.
        /// </summary>
        public override bool Process()
        {
            // Both paths go through GetFullPath so that ".." segments in the desk name are
            // resolved before the prefix check below.
            string seedsFolder = System.IO.Path.GetFullPath(System.IO.Path.Combine(Hermes.Util.GetPathVSARoot(), "DBinstall\\ServiceDesk\\Seeds\\"));
            string publishedFileName = System.IO.Path.GetFullPath(System.IO.Path.Combine(Hermes.Util.GetPathVSARoot(), string.Format("DBinstall\\ServiceDesk\\Seeds\\{0}.xml", DeskName)));
            // Rejects any desk name that resolves outside the Seeds folder, e.g. "..\\x" or an
            // absolute path, by returning false before any file is loaded.
            if (!publishedFileName.StartsWith(seedsFolder, System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            
            Pridavex.ServiceDesk.rCreateServiceDesk CreateDesk = new Pridavex.ServiceDesk.rCreateServiceDesk(this, this.PartitionId);

            // Initialize, Load and Process are called in this order on the desk creator; the seed
            // file is loaded only after initialization.
            CreateDesk.Initialize();
            CreateDesk.Load(publishedFileName);
            CreateDesk.Process();

            return true;
        }

        #endregion
    }
}
