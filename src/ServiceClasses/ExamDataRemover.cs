using Simulator.DataClasses;
using Simulator.Repos;


namespace Simulator.ServiceClasses {
    public class ExamDataRemover {

        public static bool DeleteExam(ServiceRecord ActiveBook) {
            FileSystemHelper.DeleteFileSafely(AppPaths.DataFilePath(ActiveBook.Owner));

            FileSystemHelper.DeleteFileSafely(AppPaths.ConfFilePath(ActiveBook.Owner));

            SessionItemRepository.DeleteByFileIdAsync(ActiveBook.RecordId).Wait();
            SessionRepository.DeleteByFileIdAsync(ActiveBook.RecordId).Wait();
            ProjectRepository.DeleteAsync(ActiveBook.RecordId).Wait();
            return true;
        }

    }
}
