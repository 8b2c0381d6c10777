/*
 * Parses one test step written as a call, such as Click(btn, "hi"), into an action name and a list
 * of argument strings in a single pass through a small character state machine. Bare-word
 * arguments are keys into the template dictionary given to the constructor, and their mapped text
 * is what goes into the list. Quoted arguments go in as written. A misplaced character, an unknown
 * key, an unclosed quote or input that stops before ')' throws an Exception rather than returning
 * a partial result.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace WebTesterPlaywright
{
    public class StepParser
    {
        /// <summary>
        /// The only constructor always overwrites this, so lookups use the caller's dictionary and
        /// its key comparer. The dictionary is held by reference, so later changes by the caller
        /// affect parsing.
        /// </summary>
        private Dictionary<string, string> textTemplates = new Dictionary<string, string>();

        public StepParser(Dictionary<string, string> textTemplates)
        {
            this.textTemplates = textTemplates;
        }

        /// <summary>
        /// Worked example: Click(btn, "hi") with btn mapped to OK. The letters build "Click", and
        /// '(' stores it and moves to BeforeArgument. "btn" collects until ',' and is replaced by
        /// OK, the space is skipped, the quoted run adds hi, and ')' ends the parse, giving Click
        /// with [OK, hi]. A null step throws on step.Length; an empty one never leaves
        /// BeforeFunctionName and fails the final check.
        /// </summary>
        public ParsedStep ParseStep(string step)
        {

            string actionName = "";

            var arguments = new List<string>();

            var sb = new StringBuilder();

            var state = ParseState.BeforeFunctionName;

            

            
            for(int k=0; k<step.Length;k++)
            {
                char c = step[k];
 
                switch (state)
                {
                    case ParseState.BeforeFunctionName:
                        // Leading whitespace is skipped, and the name must start with a letter or
                        // digit, so '.', '_' and '-' are only accepted after the first character.
                        if ((char.IsWhiteSpace(c)))
                        {
                        }
                        else if (char.IsLetterOrDigit(c))
                        {
                            sb.Append(c);
                            state = ParseState.InFunctionName;
                        }
                        else
                        {
                            throw new Exception($"ParseStepにてエラー|{step}|{k}文字目|{c}|");
                        }
                        break;

                    case ParseState.InFunctionName:
                        if (char.IsLetterOrDigit(c) || c =='.' || c=='_' || c=='-')
                        {
                            sb.Append(c);
                        }
                        else if (char.IsWhiteSpace(c))
                        {
                            // Whitespace ends the name, but after that only more whitespace or '('
                            // may follow.
                            actionName = sb.ToString();
                            sb.Clear();
                            state = ParseState.AfterFunctionName;
                        }
                        else if (c == '(')
                        {
                            actionName = sb.ToString();
                            sb.Clear();
                            state = ParseState.BeforeArgument;
                        }
                        else
                        {

                            throw new Exception($"ParseStepにてエラー|{step}|{k}文字目|{c}|");

                        }
                        break;

                    case ParseState.AfterFunctionName:
                        if ((char.IsWhiteSpace(c)))
                        {
                        }
                        else if (c == '(')
                        {
                            state = ParseState.BeforeArgument;
                        }
                        else
                        {
                            throw new Exception($"ParseStepにてエラー|{step}|{k}文字目|{c}|");
                        }

                        break;

                    case ParseState.BeforeArgument:
                        // An argument may start here, or ')' may close an empty list, as in
                        // Reset(). A ',' in this state, as in F(,a), throws, while F(a,) is
                        // accepted.
                        if (char.IsWhiteSpace(c))
                        {

                        }
                        else if (char.IsLetterOrDigit(c))
                        {
                            sb.Append(c);
                            state = ParseState.InArgument;
                        }
                        else if (c == '"')
                        {
                            // k is moved past the opening quote and then scanned to the next
                            // quote, so the literal can hold anything except a double quote. It
                            // skips the template lookup, and the loop's k++ then steps past the
                            // closing quote.
                            k++;
                            int startIndex = k;
                            while( k < step.Length && step[k] != '"')
                            {
                                k++;
                            }
                            if (k >= step.Length) throw new Exception("ParseStepにてエラー|文字列が閉じていない");

                            arguments.Add(step.Substring(startIndex, k - startIndex));

                            // The buffer is still empty here, so the following ',' or ')' adds
                            // nothing more, because those branches only add when sb has content.
                            state = ParseState.InArgument;
                        }
                        else if (c == ')')
                        {
                            state=ParseState.End;
                        }
                        else
                        {
                            throw new Exception($"ParseStepにてエラー|{step}|{k}文字目|{c}|");
                        }
                        
                        break;

                    case ParseState.InArgument:
                        if (char.IsLetterOrDigit(c) || c == '.' || c == '_' || c == '-')
                        {
                            sb.Append(c);
                        }
                        else if (c == ',')
                        {
                            
                            // Only a non-empty buffer is looked up, and a missing key throws
                            // instead of passing the raw word through.
                            if (sb.Length>0)
                            {
                                string key = sb.ToString().Trim();
                                if(textTemplates.TryGetValue(key, out var textTemplate))
                                {
                                    arguments.Add(textTemplate);
                                }
                                else
                                {
                                    throw new Exception($"ParseStepにてテキストテンプレートに存在しないキー'{key}'");
                                
                                }
                                sb.Clear();
                            }
                            state = ParseState.BeforeArgument;
                        }
                        else if ( c == ')')
                        {
                            if (sb.Length > 0)
                            {
                                string key = sb.ToString().Trim();
                                if (textTemplates.TryGetValue(key, out var textTemplate))
                                {
                                    arguments.Add(textTemplate);
                                }
                                else
                                {
                                    throw new Exception($"ParseStepにてテキストテンプレートに存在しないキー'{key}'");

                                }
                                sb.Clear();
                            }
                            state = ParseState.End;
                        }
                        else if (!char.IsWhiteSpace(c))
                        {
                            throw new Exception($"ParseStepにてエラー|{step}|{k}文字目|{c}|");
                        }
                        break;

                    case ParseState.End:
                        // After ')' only whitespace may appear, so trailing text such as a second
                        // call throws.
                        if (!char.IsWhiteSpace(c))
                        {
                            throw new Exception($"ParseStepにてエラー|{step}|{k}文字目|{c}|想定外の文字");
                        }
                        break;


                }




            }

            // Input that ends before ')' reaches this check: a bare name like Open, an open
            // argument list, or an empty string.
            if (state != ParseState.End)
            {
                throw new Exception($"ParseStepにて構文が終了していない（state={state}）");
            }


            return new ParsedStep(actionName, arguments);

        }

        private enum ParseState
        {
            BeforeFunctionName,
            InFunctionName,
            AfterFunctionName,
            BeforeArgument,
            InArgument,
            End,
        }

        /// <summary>
        /// This is a plain result holder; Arguments is the same list the parser filled, with values
        /// in source order and templates already substituted.
        /// </summary>
        public class ParsedStep
        {
            public string ActionName { get; set; }
            public List<string> Arguments { get; set; }

            public ParsedStep(string actionName, List<string> arguments)
            {
                ActionName = actionName;
                Arguments = arguments;
            }

        }


    }

}
