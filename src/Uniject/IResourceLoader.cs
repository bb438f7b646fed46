/*
 * Opens a text resource at a path and returns a TextReader for reading it.
 */
using System.IO;
namespace Uniject
{
    public interface IResourceLoader
    {
        TextReader openTextFile(string path);
    }
}
