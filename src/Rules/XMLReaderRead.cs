/*
 * Parses an XML rules file as a coroutine, building records by reflection and following include
 * elements into further files. A hand-written tokenizer walks each FileScope's text. Every '<'
 * pushes a RecordScope, the next token names the element and is resolved against the parent's
 * RecordDesc, attributes and text become member values, and each close tag stores the finished
 * record in its parent's member or collection and pops the scope. An include element opens a new
 * FileScope, and parsing stays there until that file ends, then resumes the including file where
 * it stopped. Most malformed input is reported through ReportFileError and parsing continues; each
 * finished file's GameData records get OnLoadComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using TalviNia;

namespace Rules
{
    partial class XMLReader
    {
        /// <summary>
        /// Yields once after the root file is loaded and again after each included file is loaded,
        /// so GetPercentComplete can be called between steps. Each root type needs [XmlRoot]; its
        /// ElementName, or the type name when there is none, becomes a top-level element built as
        /// that type and added to the current file's results.
        /// </summary>
        public IEnumerator ReadXMLCoroutine(string filename, Type[] rootTypes)
        {
            recordScopePool = PoolHelper.Create<RecordScope>(RecordScope.Create, RecordScope.Clear, 10 * 4);

            ReflectionCache.TypeEntry gdType = ReflectionCache.Instance.GetTypeEntry(typeof(GameData));

            StringBuilder sb = new StringBuilder(4096);
            // One root scope serves every file: AddFile places it at the bottom of each file's
            // stack and points its record at that file's results.
            RecordScope rootRS = recordScopePool.Create();
            rootRS.elementName = string.Empty;
            rootRS.record = null;

            // Gives the root scope the Results table, whose "record" entry adds into the records
            // list.
            AddRecordDesc(rootRS, typeof(Results));

            for (int i = 0; i < rootTypes.Length; i++)
            {
                Type type = rootTypes[i];
                ReflectionCache.TypeEntry te = ReflectionCache.Instance.GetTypeEntry(type);
                XmlRootAttribute xmlRootAttribute = te.GetAttribute<XmlRootAttribute>();
                if (xmlRootAttribute != null)
                {
                    // Copies the "record" entry so the root type's element name also adds into the
                    // records list, but is built as the root type instead of object.
                    ElementDesc edt = rootRS.recordDesc.elementByName["record"];
                    ElementDesc ed = new ElementDesc();
                    ed.member = edt.member;
                    ed.memberType = edt.memberType;
                    ed.addMethod = edt.addMethod;
                    ed.elementType = type;
                    string name = xmlRootAttribute.ElementName;
                    if (string.IsNullOrEmpty(name))
                        name = type.Name;
                    rootRS.recordDesc.elementByName[name] = ed;
                }
                else
                {
                    RulesManager.instance.callbacks.Error(string.Format("XMLRead Error: root type {0} is missing the xmlRoot attribute", type.Name));
                }
            }

            FileScope fs = null;
            fs = AddFile(filename, rootRS);


            // First yield: the root text is loaded but nothing has been parsed yet.
            yield return 0;

            // rs is the innermost open scope of the current file, and token holds a name or text
            // waiting for an '=' or a close tag. previousOffset is where the last control token
            // started and is used to place error messages.
            RecordScope rs = null;
            string token = null;
            int previousOffset = -1;

            //---------------------------------
            //
            // Read in the XML file and process it record by record
            //
            //---------------------------------

            while (true)
            {
                // End of the current file: its timing is closed, it is post-processed once, then
                // the previous entry in fileScopes resumes, or the loop ends after the root.
                if (fs.offset >= fs.size)
                {
                    // time accounting
                    DateTime now = DateTime.Now;
                    // xmlElapsed builds up in slices, because xmlStart restarts whenever another
                    // file takes over.
                    fs.xmlElapsed += now.Subtract(fs.xmlStart).TotalMilliseconds;
                    fs.xmlStart = now;

                    // A finished file can be reached again while unwinding toward the root, so
                    // this flag keeps OnLoadComplete from running twice for its records.
                    if (fs.isPostProcessed == false)
                    {
                        fs.postProcessStart = now;

                        fs.copyChangeCount += CopyChange.count - fs.lastCopyChangeCount;

                        // Only this file's top-level records are visited; records nested inside
                        // them and records read from included files are not.
                        foreach (object record in fs.results.records)
                        {
                            GameData gd = record as GameData;
                            if (gd != null)
                            {
                                // Each GameData gets the CopyChange increase counted while this
                                // file was current, before its OnLoadComplete runs.
                                gd.copyChangeCount = fs.copyChangeCount;
                                gd.OnLoadComplete(fs.name);
                            }
                        }

                        now = DateTime.Now;
                        fs.postProcessElapsed += now.Subtract(fs.postProcessStart).TotalMilliseconds;
                        fs.postProcessStart = now;

                        fs.isPostProcessed = true;
                    }

                    // Steps back through fileScopes. After an include ends this is usually the
                    // file it came from, and an already finished file just passes through this
                    // branch again on the next iteration.
                    currentFile--;
                    if (currentFile < 0)
                        break;
                    fs = fileScopes[currentFile];
                    // The resumed file starts a new CopyChange snapshot, and the shared root scope
                    // points back at its results, undoing what AddFile did for the included file.
                    fs.lastCopyChangeCount = CopyChange.count;
                    rootRS.record = fs.results;

                    // Resumes with the include scope that is still open in this file, whose "/>"
                    // is read next.
                    if (fs.recordStack.Count > 0)
                        rs = fs.recordStack[fs.recordStack.Count - 1];

                    continue;
                }

                // previousOffset is set to where the call started, before leading whitespace,
                // which is where errors for this token are placed.
                bool result = ReadControlToken(fs.text, out previousOffset, ref fs.offset, sb);
                // Only whitespace was left: nothing was read, and the file ends on the next pass.
                if (result && sb.Length == 0 && fs.offset >= fs.size)
                    continue;

                // ReadControlToken has already moved offset past the bad text, so reporting and
                // continuing still makes progress.
                if (result == false)
                {
                    ReportFileError(fs, previousOffset, string.Format("got {0}, illegal sequence of characters", sb.Intern()));
                    continue;
                }

                // '<' opens a new scope whose name comes from the next token; a token starting
                // with "<!" is a whole comment and is dropped.
                if (sb.Length > 0 && sb[0] == '<')
                {
                    if (sb.Length > 1 && sb[1] == '!')
                        continue; // this was a comment

                    // Any pending text, such as the whitespace before a child element, is dropped
                    // when the child opens.
                    rs = recordScopePool.Create();
                    fs.recordStack.Add(rs);
                    token = null;
                    continue;
                }

                // Before the first '<' of a file no scope is current, so any other token here is
                // an error.
                if (rs == null)
                {
                    ReportFileError(fs, previousOffset, string.Format("got {0}, expecting open scope at the beginning of the file", sb.ToString()));
                    continue;
                }

                // The first token after '<' names the element.
                if (rs.elementName == null)
                {
                    // A close token right after '<' would leave the element without a name.
                    if (sb[0] == '<' || sb[0] == '/')
                    {
                        ReportFileError(fs, previousOffset, string.Format("got {0}, expecting record type, open/close scope invalid here", sb.ToString()));
                        continue;
                    }

                    rs.elementName = sb.Intern();
                    // <include href="path"/> reads the path as a new file at once. The include
                    // scope stays on this file's stack, and its "/>" closes it once the included
                    // file is finished; INCLUDEFILE has no case on close, so that only pops it.
                    if (rs.elementName.Equals("include"))
                    {
                        rs.scopeType = RecordScope.ScopeType.INCLUDEFILE;
                        // Expects exactly href, then =, then a quoted value, in that order.
                        result = ReadControlToken(fs.text, out previousOffset, ref fs.offset, sb);
                        token = sb.Intern();
                        if (!token.Equals("href"))
                        {
                            ReportFileError(fs, previousOffset, string.Format("got {0}, expecting href", sb.ToString()));
                            continue;
                        }

                        result = ReadControlToken(fs.text, out previousOffset, ref fs.offset, sb);
                        token = sb.Intern();
                        if (!token.Equals("="))
                        {
                            ReportFileError(fs, previousOffset, string.Format("got {0}, expecting =", sb.ToString()));
                            continue;
                        }

                        // ReadValueToken does not report where it starts, so the value's start is
                        // recorded here for error placement.
                        previousOffset = fs.offset;
                        result = ReadValueToken(fs.text, ref fs.offset, sb);
                        if (result == false)
                        {
                            ReportFileError(fs, previousOffset, string.Format("got {0}, expecting valid quoted path", sb.ToString()));
                            continue;
                        }

                        string fieldValue = sb.Intern();

                        // fs now refers to the included file; its parentFS is the file just left,
                        // which is where a file-not-found error is placed.
                        fs = AddFile(fieldValue, rootRS);
                        if (!fs.fileFound)
                        {
                            ReportFileError(fs.parentFS, previousOffset, string.Format ("FileNotFound :  {0}", fieldValue) );
                        }
                        // The new file starts with no open scope, so its first token must be '<'.
                        rs = null;
                        token = null;
                        yield return 0;
                        continue;
                    }

                    // The parent is the scope just below rs. At depth one that is the root scope,
                    // whose table holds the root element names.
                    int parentRSIndex = fs.recordStack.Count - 2;
                    RecordScope parentRS = fs.recordStack[parentRSIndex];
                    // First lookup: the name as a member, XmlElement or XmlArrayItem name of the
                    // parent's type.
                    parentRS.recordDesc.elementByName.TryGetValue(rs.elementName, out rs.elementDesc);

                    // is this element an array / container / list of some sort? for example, <strings><string /></strings>
                    if (rs.elementDesc == null)
                    {
                        if (parentRS.elementDesc == null)
                            ReportFileError(fs, previousOffset, string.Format("[XMLReader.cs] parentRS.elementDesc is null for :  {0}", rs.elementName));
                        // check first childrens
                        if (parentRS.elementDesc != null && parentRS.elementDesc.childElementsByName != null)
                        {
                            parentRS.elementDesc.childElementsByName.TryGetValue(rs.elementName, out rs.elementDesc);
                        }

                        // Found among the parent member's item names, so the parent element is
                        // only a wrapper. For example, <strings><string>a</string></strings> on a
                        // member with [XmlArrayItem("string")]: "string" is not a member of the
                        // list type but is a child name of the strings entry. The wrapper scope
                        // then takes over the grandparent's record, so the Add step below reads
                        // the collection from the member on it. The wrapper is marked CONTAINER so
                        // that its close trims the collection instead of assigning it.
                        if (rs.elementDesc != null)
                        {
                            // its a container...
                            RecordScope grandParent = fs.recordStack[parentRSIndex - 1];

                            // parentRS represents the container, meaning its recordDesc may contain the Add method and the record may be a List<>
                            rs.containerValue = parentRS.record;

                            // the record scope represents the element as defined by the Container recordDesc.Add method
                            parentRS.record = grandParent.record;
                            
                            parentRS.scopeType = RecordScope.ScopeType.CONTAINER;
                        }
                        else
                        {
                            // Unknown element: it is reported, and its whole subtree is skipped by
                            // counting '<' up and close tokens down until its own close token is
                            // reached.
                            ReportFileError(fs, previousOffset, string.Format("got {0}, C# type {1} has no such member or element", rs.elementName, parentRS.recordDesc.typeEntry.name));

                            int countBounds = 1;
                            while (result)
                            {
                                // offs keeps the start of the previous token so previousOffset can
                                // be restored after the rewind.
                                int offs = previousOffset;
                                result = ReadControlToken(fs.text, out previousOffset, ref fs.offset, sb);
                                if (result)
                                {
                                    if (sb.Intern().Equals("<"))
                                        countBounds++;
                                }

                                // A close token, whether "/name" or the "/" of "/>", lowers the
                                // depth.
                                if (sb[0] == '/')
                                {
                                    countBounds--;
                                    if (countBounds == 0)
                                    {
                                        // Rewinds to the start of the element's own close token so
                                        // the main loop reads it again.
                                        fs.offset = previousOffset;
                                        previousOffset = offs;
                                        break;
                                    }
                                }
                            }
                            continue;
                        }
                    }

                    // The table for each element type is built on first use and taken from
                    // recordDescByType after that.
                    if (recordDescByType.TryGetValue(rs.elementDesc.elementType, out rs.recordDesc) == false)
                        AddRecordDesc(rs, rs.elementDesc.elementType);

                    ReflectionCache.MethodEntry addMethod = rs.elementDesc.addMethod;
                    // For an Add-based entry the collection lives in the parent record's member.
                    // It is read from there, or created with Activator and stored back, so items
                    // are added to the object the parent actually holds.
                    if (addMethod != null)
                    {
                        // this is a list container; make sure the list exists, or create it
                        ReflectionCache.MemberEntry me = rs.elementDesc.member;
                        rs.containerValue = me.GetValue(parentRS.record);
                        if (rs.containerValue == null)
                        {
                            ReflectionCache.TypeEntry listTE = rs.elementDesc.memberType;
                            rs.containerValue = Activator.CreateInstance(listTE.type);
                            me.SetValue(parentRS.record, rs.containerValue);
                        }
                    }

                    // create the record (list container not included) if it can be created; dont create records for primitive types.
                    if (rs.recordDesc.typeEntry.InvokeDefaultConstructor != null)
                    {
                        rs.record = Activator.CreateInstance(rs.recordDesc.typeEntry.type);
                    }

                    continue;
                }

                // this is the close scope tag
                if (sb.Length > 0 && sb[0] == '/')
                {
                    // Close token: the innermost scope rs is finished. A close with only the root
                    // scope on the stack has nothing to close and is ignored.
                    int childRSIndex = fs.recordStack.Count - 1;
                    int parentRSIndex = childRSIndex - 1;
                    if (parentRSIndex < 0)
                    {
                        ReportFileError(fs, previousOffset, string.Format("got {0}, no open scope to close - ignoring", sb.ToString()));
                        continue;
                    }

                    RecordScope parentRS = fs.recordStack[parentRSIndex];

                    // Text was collected inside this element: it becomes the value when the
                    // element's type is primitive, and otherwise it is only allowed to be
                    // whitespace.
                    if (token != null)
                    {
                        ReflectionCache.TypeEntry te = rs.recordDesc.typeEntry;
                        if (te.primitiveType != ReflectionCache.PrimitiveType.NOTPRIMITIVE)
                        {
                            // The converted value replaces the record; a null result is reported
                            // and then stored as it is.
                            rs.record = GetPrimitiveValue(te.primitiveType, te.type, token);
                            if (rs.record == null)
                                ReportFileError(fs, previousOffset, string.Format("got {0}, expected primitive type {1}", token, rs.recordDesc.typeEntry.name));
                        }
                        else
                        {
                            // Whitespace is removed first so that indentation alone gives only a
                            // warning, while any other stray text is reported as an error.
                            token = token.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty).Replace(" ", string.Empty);
                            if (token.Equals(string.Empty))
                            {
                                ReportFileError(fs, previousOffset, string.Format("WARNING - ignoring empty record for C# class {0}", rs.recordDesc.typeEntry.name));
                            }
                            else
                            {
                                ReportFileError(fs, previousOffset, string.Format("got {0}, expected a field from C# class {1}", token, rs.recordDesc.typeEntry.name));
                            }
                        }

                        token = null;
                    }

                    // Items go through the Add method on the collection found when the element
                    // opened and are not assigned to any member.
                    if (rs.containerValue != null)
                    {
                        // if this record is going into a container, then add it now...
                        // parentRS represents the list or actual container that knows how how to read elements of this type
                        ReflectionCache.MethodEntry me = rs.elementDesc.addMethod;
                        me.Invoke(rs.containerValue, new object[1] { rs.record });
                    }
                    else
                    {
                        switch (rs.scopeType)
                        {
                            // The finished object or value is assigned to the member on the
                            // parent's record; if the element's type has a TrimExcess method, it
                            // is then called on the member's value as read back.
                            case RecordScope.ScopeType.RECORD:
                                // normal record, or primitive field, associate the record with its parentRS member
                                ReflectionCache.MemberEntry me = rs.elementDesc.member;
                                me.SetValue(parentRS.record, rs.record);

                                me = rs.elementDesc.member;
                                object o2 = me.GetValue(parentRS.record);
                                List<ReflectionCache.MethodEntry> me2;
                                if (rs.recordDesc.typeEntry.methodsByName.TryGetValue("TrimExcess", out me2))
                                {
                                    ReflectionCache.MethodEntry me3 = me2[0];
                                    me3.Invoke(o2, ReflectionCache.EmptyObjectArray);
                                }

                                break;
                            // Closing a wrapper: Capacity is set to Count when the collection type
                            // has both, otherwise TrimExcess is called if present, and types with
                            // neither are left alone.
                            case RecordScope.ScopeType.CONTAINER:
                                // this record is a list, or a container need to case the LST_ Capacity to Count
                                me = rs.elementDesc.member;
                                object o = me.GetValue(parentRS.record);// should be null if not set

                                ReflectionCache.TypeEntry containerTE = rs.elementDesc.memberType;
                                ReflectionCache.MemberEntry capacityME;
                                ReflectionCache.MemberEntry countME;
                                if (rs.recordDesc.typeEntry.membersByName.TryGetValue("Capacity", out capacityME) &&
                                    rs.recordDesc.typeEntry.membersByName.TryGetValue("Count", out countME))
                                {
                                    // Both values go through the reflected members, so Count's
                                    // value is passed unchanged into Capacity.
                                    object countValue = countME.GetValue(o);
                                    capacityME.SetValue(o, countValue);
                                }
                                else
                                {
                                    List<ReflectionCache.MethodEntry> trimExcessMethods;
                                    if (rs.recordDesc.typeEntry.methodsByName.TryGetValue("TrimExcess", out trimExcessMethods))
                                    {
                                        ReflectionCache.MethodEntry me3 = trimExcessMethods[0];
                                        me3.Invoke(o, ReflectionCache.EmptyObjectArray);
                                    }
                                    else
                                    {
                                        // probably doesn't have a capacity / count... for example, a map of key values
                                    }
                                }
                                break;
                        }
                    }

                    // The scope goes back to the pool and the one beneath becomes current. The
                    // root scope is never popped here, because a close with only it on the stack
                    // was rejected above.
                    recordScopePool.Destroy(rs);
                    fs.recordStack.RemoveAt(childRSIndex);
                    childRSIndex--;
                    rs = fs.recordStack[childRSIndex];
                    continue;
                }

                // A name or text with nothing pending is held until an '=' or a close tag decides
                // what it is.
                if (token == null)
                {
                    token = sb.Intern();
                    continue;
                }

                // token is a record field thats an attribute of the record
                if (sb[0] == '=')
                {
                    // name = value: the name is looked up directly among members, so XmlElement
                    // names do not apply to attributes. The quoted value is converted to the
                    // member's primitive type and assigned at once.
                    ReflectionCache.MemberEntry me;
                    if (!rs.recordDesc.typeEntry.membersByName.TryGetValue(token, out me))
                    {
                        ReportFileError(fs, previousOffset, string.Format("got {0}, expecting a valid field/property of type {1} in attribute", token, rs.elementName));
                        continue;
                    }

                    result = ReadValueToken(fs.text, ref fs.offset, sb);
                    if (result == false)
                    {
                        ReportFileError(fs, previousOffset, string.Format("got {0}, expecting quoted string", sb.ToString()));
                        continue;
                    }

                    // The value is interned once here, and the same string is read again for the
                    // error message.
                    object newValue = GetPrimitiveValue(me.primitiveType, me.type, sb.Intern());
                    if (newValue != null)
                    {
                        me.SetValue(rs.record, newValue);
                    }
                    else
                    {
                        // The member keeps its value, and reading goes on with the next attribute.
                        ReportFileError(fs, previousOffset, string.Format("got {0}, expected a primitive type, type was {1}", sb.Intern(), ReflectionCache.GetFriendlyTypeName(me.type)));
                    }

                    token = null;
                    continue;
                }

                {
                    // Two tokens arrived with no '=' between them. Control characters are spelled
                    // out so the message stays on one line.
                    string msg = string.Format("got {0}, expected = or <", sb.Intern());
                    msg = msg.Replace("\n", "<LF>");
                    msg = msg.Replace("\r", "<CR>");
                    msg = msg.Replace("\t", "<TAB>");
                    ReportFileError(fs, previousOffset, msg);
                }
            }

            //---------------------------------

            recordScopePool.Destroy(rootRS);
            rootRS = null;

            // total PostProcessing time over all files
            double totalPostProcessingElapsed = 0.0f;
            // Adds up the post-processing time of every file for the timing line below.
            for (int i = 0; i < fileScopes.Count; i++)
            {
                fs = fileScopes[i];
                totalPostProcessingElapsed += fs.postProcessElapsed;
            }

            RulesManager.instance.callbacks.Log(string.Format("{0} results read", results.records.Count));
            Console.WriteLine(string.Format("Rules.XMLReader.ReadXMLSynchronous : PostProcessing elapsed time {0:0.00} ms", totalPostProcessingElapsed));

            StringBuilderIntern.Clear();
        }

        /// <summary>
        /// Runs the coroutine to completion on the calling thread, passing over its yields, and
        /// logs the total elapsed milliseconds.
        /// </summary>
        public void ReadXMLSynchronous(string filename, Type[] rootTypes)
        {
            DateTime nowDT = DateTime.Now;

            IEnumerator en = ReadXMLCoroutine(filename, rootTypes);
            while (en.MoveNext()) { }

            DateTime later = DateTime.Now;
            TimeSpan elapsed = later.Subtract(nowDT);

            Console.WriteLine(string.Format ("ReadXMLSynchronous : elapsed time {0:0.00} ms", elapsed.TotalMilliseconds));
        }
    }
}
