/*
 * Holds one release row from the list. A default game leaves every field null, which callers read
 * as no match by testing name.
 */
namespace AGIdentify
{
    public struct game
    {
        public string name;
        public string version;
        public string interpreter;
        public string year;
        public string file;
        public string fileSum;

        public game(string name, string version, string interpreter, string year, string file, string fileSum)
        {
            this.name = name;
            this.version = version;
            this.interpreter = interpreter;
            this.year = year;
            this.file = file;
            this.fileSum = fileSum;
        }
    }
}
