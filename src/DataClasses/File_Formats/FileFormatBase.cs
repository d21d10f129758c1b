namespace Simulator.DataClasses.File_Formats
{
    /// <summary>
    /// What every importer is handed by the loader (DocumentLoader, ImportProgressWindow).
    /// </summary>
    public abstract class FileFormatBase
    {
        /// <summary>
        /// The file extracted from the archive, which the importer reads.
        /// </summary>
        public string ExtractedFilePath { get; set; }

        /// <summary>
        /// The temporary archive it was extracted from; deleted before the importer runs.
        /// </summary>
        public string SourceFilePath { get; set; }

        /// <summary>
        /// The current directory to restore once the import is done.
        /// </summary>
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// The exam file's record, stored or updated by the import.
        /// </summary>
        public ServiceRecord ActiveBook { get; set; }

        /// <summary>
        /// The window that shows the import's progress and its result.
        /// </summary>
        protected MainWindow ImportPanel => DocumentLoader.Instance.MainWindow;
    }
}
