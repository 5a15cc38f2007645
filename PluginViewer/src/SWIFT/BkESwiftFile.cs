/*
 * Base reader for SWIFT statement files. Process stores the bank, service and file name, reads the
 * file as ISO-8859-1 text, and passes each line in order to _processLine, which does nothing here
 * and is overridden per message format. Those overrides build blocks with AddBlock, add lines with
 * AddLine, and fill or read the last line of a group with SetField or GetLine, all through
 * _currentBlock. A block must therefore exist before any line is added or set. GetLines then
 * flattens all blocks, in file order, into one list.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PluginViewer.SWIFT
{
    public class BkESwiftFile
    {
        protected List<BkESwiftBlock> _blocks;
        /// <summary>
        /// The block that AddLine, SetField and GetLine work on. It is set by AddBlock and stays
        /// null until the first call.
        /// </summary>
        protected BkESwiftBlock _currentBlock;


        protected string _banque;
        protected string _service;
        protected string _fileName;
        protected string _title;
        protected string _typeMDP;
        protected string _reportName;

        public BkESwiftFile()
        {
            _blocks = new List<BkESwiftBlock>();
        }


        public string ReportName
        {
            get { return _reportName; }
            set { _reportName = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string TypeMDP
        {
            get { return _typeMDP; }
            set { _typeMDP = value; }
        }

        public string Banque { get { return _banque; } set { _banque = value; } }
        public string Service { get { return _service; } set { _service = value; } }
        public string FileName { get { return _fileName; } set { _fileName = value; } }

        /// <summary>
        /// Read-only view over the blocks, so callers cannot add or remove blocks through it.
        /// </summary>
        public IList<BkESwiftBlock> Blocks
        {
            get
            {
                return _blocks.AsReadOnly();
            }
        }

        /// <summary>
        /// Writes field pos of the last line in the chosen group of the current block. That group
        /// must already have a line: AddBlock gives the header one, and body lines come from
        /// AddLine. A group type not listed is ignored.
        /// </summary>
        protected void SetField(BkESwiftGroupType type, int pos, string v)
        {
            switch (type)
            {
                case BkESwiftGroupType.Header:
                    _currentBlock.Header[_currentBlock.Header.Count - 1].SetRawField(pos, v);
                    break;
                case BkESwiftGroupType.Body:
                    _currentBlock.Body[_currentBlock.Body.Count - 1].SetRawField(pos, v);
                    break;
                case BkESwiftGroupType.Footer:
                    _currentBlock.Footer[_currentBlock.Footer.Count - 1].SetRawField(pos, v);
                    break;
            }
        }
        /// <summary>
        /// Returns the last line of the chosen group, or null for a group type not listed.
        /// </summary>
        protected virtual BkESwiftLine GetLine(BkESwiftGroupType type)
        {
            BkESwiftLine line = null;
            switch (type)
            {
                case BkESwiftGroupType.Header:
                    line = _currentBlock.Header[_currentBlock.Header.Count - 1];
                    break;
                case BkESwiftGroupType.Body:
                    line = _currentBlock.Body[_currentBlock.Body.Count - 1];
                    break;
                case BkESwiftGroupType.Footer:
                    line = _currentBlock.Footer[_currentBlock.Footer.Count - 1];
                    break;
            }
            return line;
        }
        protected virtual BkESwiftLine AddLine(BkESwiftGroupType type)
        {

            BkESwiftLine line = null;
            switch (type)
            {
                case BkESwiftGroupType.Header:
                    line = _currentBlock.Header.AddLine();
                    break;
                case BkESwiftGroupType.Body:
                    line = _currentBlock.Body.AddLine();
                    break;
                case BkESwiftGroupType.Footer:
                    line = _currentBlock.Footer.AddLine();
                    break;
            }
            return line;
        }
        protected virtual BkESwiftLine AddBodySubLine(BkESwiftLine parentLine)
        {
            return parentLine.AddLine();

        }
        /// <summary>
        /// Passes the block count before adding, which equals the new block's index in the list. It
        /// also gives the new block one header line, so header fields can be set right away.
        /// </summary>
        protected virtual BkESwiftBlock AddBlock()
        {
            _currentBlock = new BkESwiftBlock(this, _blocks.Count);
            _currentBlock.Header.AddLine();
            _blocks.Add(_currentBlock);
            return _currentBlock;
        }

        public virtual string GetData(BkESwiftLine line, int nField)
        {
            return line.GetRawField(nField);
        }


        protected virtual void _processLine(string sLine)
        {
        }

        /// <summary>
        /// The three values are stored before reading, so they are set even if opening or reading
        /// the file throws.
        /// </summary>
        public void Process(string banque, string service, string fileName)
        {
            _banque = banque;
            _service = service;
            _fileName = fileName;
            using (System.IO.StreamReader reader = new System.IO.StreamReader(fileName, Encoding.GetEncoding("ISO-8859-1")))
            {
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    _processLine(line);
                }
            }
        }
        /// <summary>
        /// Each block appends its own lines to the shared result list, so the order is block by
        /// block.
        /// </summary>
        public List<BkESwiftLine> GetLines()
        {
            List<BkESwiftLine> result = new List<BkESwiftLine>();
            for (int i = 0; i < _blocks.Count; i++)
            {
                _blocks[i].GetLines(result);
            }
            return result;
        }
    }
    
}
