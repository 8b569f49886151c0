// Placeholder for the program's hidden string table. The program keeps its strings hidden from a
// reader, and by its owner's rule they are not decoded, not written out in plain text here, and
// get no decoder: each id gives only a marker naming it. So the jobs that read these strings
// (file, folder and registry names, filter formats, book names, messages) can't do their work
// with it. See README.md.
namespace Resources2
{
    internal static class StringTable
    {
        internal static string Hm6EIAljY9(int id)
        {
            return "#" + id;
        }
    }
}
