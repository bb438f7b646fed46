/*
 * Builds the reflection tables that drive the parser, opens files into new FileScopes, and reports
 * progress and collected results. AddRecordDesc turns a type's members and XML attributes into the
 * name lookups the read loop uses to resolve each element. AddFile reads a file's text, makes it
 * the current file and closes the time and CopyChange accounting of the file added before it.
 * GetPercentComplete and GetResults read the fileScopes list that AddFile fills, and
 * GetPercentComplete also carries its own state from one call to the next.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TalviNia;
using common.x;

namespace Rules
{
    partial class XMLReader
    {
        /// <summary>
        /// Progress state kept between GetPercentComplete calls: percentComplete is the value last
        /// returned and percentOffset the characters already counted into it.
        /// </summary>
        private float percentComplete;
        private float percentOffset;

        /// <summary>
        /// Moves percentComplete toward 1 by the share of characters read since the last call, out
        /// of those still projected to remain. Example with one file of 1000 characters: at offset
        /// 250 the first call gives 250/1000 = 0.25, and at offset 500 the next gives 0.25 + 0.75 ×
        /// (250/750) = 0.5. It needs at least one file scope.
        /// </summary>
        public float GetPercentComplete()
        {
            float totalSize = 0;
            float totalOffset = 0;
            for (int i = 0; i < fileScopes.Count; i++)
            {
                totalSize += fileScopes[i].size;
                totalOffset += fileScopes[i].offset;

                // The running offset is held at or below the running size.
                if (totalOffset > totalSize)
                    totalOffset = totalSize;
            }

            FileScope rootFileScope = fileScopes[0];
            float rootSize = rootFileScope.size;
            float rootOffset = rootFileScope.offset;
            float rootPercent = totalOffset / totalSize;
            float rootRemainder = 1 - rootPercent;
            float subfileScale = totalSize - rootSize;
            float projectedSize = totalSize;
            // Extrapolates the size of the included files from how far the root has been read:
            // with root size 400, root offset 100 and 200 characters in included files, the
            // projection is (400/100) × 200 + 400 = 1200.
            if (rootOffset > 0)
                projectedSize = (rootSize / rootOffset) * subfileScale + rootSize;

            // Removes what earlier calls already counted, so only newly read characters are
            // measured against what is left.
            projectedSize -= percentOffset;
            totalOffset -= percentOffset;
            float remainder = 1 - percentComplete;
            float subPercent = totalOffset / projectedSize;
            percentComplete += remainder * subPercent;

            percentOffset += totalOffset;
            return percentComplete;
        }

        /// <summary>
        /// Rebuilds the list on every call by concatenating each file's records in fileScopes
        /// order: the root file first, then included files in the order they were opened. Each call
        /// returns a new list.
        /// </summary>
        public List<object> GetResults()
        {
            results = new Results();

            for (int i = 0; i < fileScopes.Count; i++)
            {
                FileScope fs = fileScopes[i];
                results.records.AddRange(fs.results.records);
            }

            return results.records;
        }

        /// <summary>
        /// Builds and caches the name table for type t and attaches it to rs. Each member is
        /// reachable by its own name. A member with [XmlElement] is also registered under the
        /// attribute's name, or its own name, through an entry that adds with the member type's Add
        /// method when there is one. Each [XmlArrayItem] registers its item name with that
        /// attribute's Type as the element type. Names from attributes go both into this type's
        /// table and into the plain entry's childElementsByName, which is where the read loop looks
        /// for items nested inside a wrapper element.
        /// </summary>
        RecordDesc AddRecordDesc(RecordScope rs, Type t)
        {
            RecordDesc rd = new RecordDesc();

            rd.typeEntry = ReflectionCache.Instance.GetTypeEntry(t);
            foreach (ReflectionCache.MemberEntry member in rd.typeEntry.members)
            {
                ElementDesc ed = new ElementDesc();
                ed.member = member;
                ed.memberType = ReflectionCache.Instance.GetTypeEntry(member.type);
                ed.elementType = ed.memberType.type;
                // Plain entry: the element is assigned to the member as a whole, built as the
                // member's own type.
                rd.elementByName[member.name] = ed;

                ElementDesc parentElement = ed;

                XmlElementAttribute elementAttribute = member.GetAttribute<XmlElementAttribute>();
                if (elementAttribute != null)
                {
                    List<ReflectionCache.MethodEntry> methodEntries;
                    ed.memberType.methodsByName.TryGetValue("Add", out methodEntries);
                    if (methodEntries != null)
                    {
                        ed = new ElementDesc();
                        ed.member = member;
                        ed.memberType = ReflectionCache.Instance.GetTypeEntry(member.type);
                        // Only the first method named Add is taken, and its first parameter type
                        // becomes what each element is built as; for List<object> that is object.
                        ed.addMethod = methodEntries[0];
                        ed.elementType = ed.addMethod.parameterInfo[0].ParameterType;
                    }

                    // With no ElementName the member name is reused, so for a collection member
                    // the Add-based entry replaces the plain one under that name.
                    string elementName = string.IsNullOrEmpty(elementAttribute.ElementName) ? member.name : elementAttribute.ElementName;
                    rd.elementByName[elementName] = ed;


                    if (parentElement.childElementsByName == null)
                        parentElement.childElementsByName = new XDictionary<string, ElementDesc>(16);

                    parentElement.childElementsByName[elementName] = ed;
                }

                List<XmlArrayItemAttribute> xmlArrayItemAttributes = member.GetAttributes<XmlArrayItemAttribute>();
                for (int i = 0; i < xmlArrayItemAttributes.Count; i++)
                {
                    XmlArrayItemAttribute curXmlArrayItemAttribute = xmlArrayItemAttributes[i];
                    List<ReflectionCache.MethodEntry> methodEntries;
                    // ed may already be the XmlElement entry here, but its memberType is the same
                    // member type, so the Add lookup finds the same methods.
                    ed.memberType.methodsByName.TryGetValue("Add", out methodEntries);
                    if (methodEntries != null)
                    {
                        ed = new ElementDesc();
                        ed.member = member;
                        ed.memberType = ReflectionCache.Instance.GetTypeEntry(member.type);
                        ed.addMethod = methodEntries[0];
                        // The item type comes from the attribute rather than from Add, so one
                        // collection can accept several element names, each built as a different
                        // type.
                        ed.elementType = curXmlArrayItemAttribute.Type;
                    }
                    else
                    {
                        // After this error the name is still registered, using the current entry.
                        RulesManager.instance.callbacks.Error(string.Format("XMLRead Error: [XmlArrayItem({3})] cant be applied, there is no Add method for member {0} ({1}) in C# class {2}", member.name, ReflectionCache.GetFriendlyTypeName(member.type), rd.typeEntry.name, curXmlArrayItemAttribute.ElementName));
                    }
                    rd.elementByName[curXmlArrayItemAttribute.ElementName] = ed;


                    if (parentElement.childElementsByName == null)
                        parentElement.childElementsByName = new XDictionary<string, ElementDesc>(16);

                    parentElement.childElementsByName[curXmlArrayItemAttribute.ElementName] = ed;
                }
            }

            recordDescByType[t] = rd;
            rs.recordDesc = rd;
            return rd;
        }

        /// <summary>
        /// Reads filename into a new FileScope whose stack starts with the shared root scope, makes
        /// it the current file, and points rootRS.record at its results, so this file's top-level
        /// elements go into its own list. The file that was current becomes parentFS.
        /// </summary>
        private FileScope AddFile(string filename, RecordScope rootRS)
        {
            FileScope parentFS = null;
            if (currentFile >= 0) // >= 0 will prevent the root file from being processed
            {
                parentFS = fileScopes[currentFile];
            }

            FileScope fs = new FileScope();
            fs.parentFS = parentFS;
            fs.name = filename;

            fs.readStart = DateTime.Now;
            // A file that cannot be found leaves text empty and fileFound false. The scope is
            // still added, and the read loop finds it already at its end.
            fs.text = ReadFileToText(filename, out fs.fileFound);
            fs.xmlStart = DateTime.Now;
            fs.readElapsed = fs.xmlStart.Subtract(fs.readStart).TotalMilliseconds;

            fs.offset = 0;
            fs.size = fs.text.Length;
            fs.recordStack.Add(rootRS);
            rootRS.record = fs.results;

            fs.lastCopyChangeCount = CopyChange.count;
            fs.isPostProcessed = false;
            fileScopes.Add(fs);
            currentFile = fileScopes.Count - 1;
            if (currentFile > 0) // dont want to be affected by the first file loaded
            {
                // pfs is the file added just before this one; it is charged the CopyChange
                // increase and parse time since its last snapshot, and both snapshots restart, so
                // time spent in the new file is not added to it.
                FileScope pfs = fileScopes[currentFile - 1];
                pfs.copyChangeCount += CopyChange.count - pfs.lastCopyChangeCount; // make sure to add up from the previous file loaded
                pfs.lastCopyChangeCount = CopyChange.count; 
                DateTime now = DateTime.Now;
                pfs.xmlElapsed += now.Subtract(pfs.xmlStart).TotalMilliseconds;
                pfs.xmlStart = now;
            }

            // Adds this file's size to the projectedSize of every ancestor in the include chain.
            for (FileScope subFileScope = fs; subFileScope.parentFS != null; subFileScope = subFileScope.parentFS)
            {
                subFileScope.parentFS.projectedSize += subFileScope.size;
            }
            return fs;
        }
    }
}
