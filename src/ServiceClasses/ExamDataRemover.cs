/*
 * Deletes an exam's data and configuration files, then its stored session items, sessions and
 * project record. Each repository call blocks until it finishes, and the method returns true
 * whenever no exception escapes.
 */
using Simulator.DataClasses;
using Simulator.Repos;


namespace Simulator.ServiceClasses {
    public class ExamDataRemover {

        public static bool DeleteExam(ServiceRecord record) {
            FileSystemHelper.DeleteFileSafely(AppPaths.DataFilePath(record.FileHash));

            FileSystemHelper.DeleteFileSafely(AppPaths.ConfFilePath(record.FileHash));

            SessionItemRepository.DeleteByFileIdAsync(record.RecordId).Wait();
            SessionRepository.DeleteByFileIdAsync(record.RecordId).Wait();
            ProjectRepository.DeleteAsync(record.RecordId).Wait();
            return true;
        }

    }
}
