using System;
using System.Collections.Generic;
using System.Windows.Documents;

namespace Dorlalix.P5.WPF.Utils.Text
{
    public static class TextPointerUtils
    {
        /// <summary>
        /// Возвращает представление позиции в виде TextPointer
        /// </summary>
        /// <param name="document">FlowDocument</param>
        /// <param name="indexInText">Позиция в тексте документа</param>
        public static TextPointer GetTextPointer(this FlowDocument document, int indexInText)
        {
            // An offset past the last symbol makes GetPositionAtOffset return null, so indexes
            // beyond the text clamp to ContentEnd.
            return document.ContentStart.GetPositionAtOffset(AddOffsetToPosition(document, indexInText)) ?? document.ContentEnd;
        }

        public static int GetIndexInText(this FlowDocument document, TextPointer textPointer)
        {
            // GetOffsetToPosition measures from the pointer back to ContentStart, so the value is
            // negated to get the pointer's non-negative symbol offset.
            return RemoveOffsetFromPosition(document, -textPointer.GetOffsetToPosition(document.ContentStart));
        }

        /// <summary>
        /// Возвращает перечислитель по всем Inline элементам, включая вложенные, глубоко вложенные и т.д.
        /// </summary>
        /// <param name="inline">Inline от которого начать задавать</param>
        public static IEnumerable<Inline> EnumInlines(Inline inline)
        {
            // A Span is never yielded itself, only the non-Span inlines at its leaves. An empty
            // Span yields nothing.
            if (!(inline is Span))
            {
                yield return inline;
                yield break;
            }

            foreach (var i in ((Span)inline).Inlines)
            {
                if (i is Span)
                {
                    foreach (var ii in EnumInlines(i))
                    {
                        yield return ii;
                    }
                }
                else
                {
                    yield return i;
                }
            }
        }

        /// <summary>
        ///  Возвращает перечислитель по всем Inline элементам, включая вложенные, глубоко вложенные и т.д.
        /// </summary>
        /// <param name="block">Блок от которого начать задавать</param>
        public static IEnumerable<Inline> EnumInlines(Block block)
        {
            // Only Paragraph contents are walked, and every other block type yields no inlines.
            if (block is Paragraph)
            {
                Paragraph p = (Paragraph) block;
                foreach (var i in p.Inlines)
                {
                    foreach (var ii in EnumInlines(i))
                    {
                        yield return ii;
                    }
                }
            }
        }

        /// <summary>
        /// Возвращает перечислитель по всем Inline элементам, включая вложенные, глубоко вложенные и т.д.
        /// </summary>
        /// <param name="document">Документ от которого начать перечисление</param>
        public static IEnumerable<Inline> EnumInlines(FlowDocument document)
        {
            // A null document yields an empty sequence. Enumeration is lazy, so the document is
            // read when the result is iterated, not when this is called.
            if (document != null)
            {
                foreach (var block in document.Blocks)
                {
                    foreach (var inline in TextPointerUtils.EnumInlines(block))
                    {
                        yield return inline;
                    }
                }
            }
        }

        /// <summary>
        /// Возвращает перечислитель по TextElement которые находятся в указанном интервале по TextPointer
        /// </summary>
        /// <param name="elements">Перечислитель по элементам</param>
        /// <param name="start">начало интервала</param>
        /// <param name="end">конец интервала</param>
        public static IEnumerable<T> TextElementsBetween<T>(IEnumerable<T> elements, TextPointer start, TextPointer end) where T : TextElement
        {
            foreach (T inline in elements)
            {
                // Keeps only elements whose content lies wholly within start..end, with both ends
                // inclusive.
                if (inline.ContentEnd.CompareTo(end) <= 0 && inline.ContentStart.CompareTo(start) >= 0)
                {
                    yield return inline;
                }
            }
        }

        /// <summary>
        /// Возвращает перечислитель по Inline элементам, включая вложенные, глубоко вложенные и т.д. которые находятся в указанном интервале по TextPointer
        /// </summary>
        /// <param name="document">Документ от которого начать перечисление</param>
        /// <param name="start">начало интервала</param>
        /// <param name="end">конец интервала</param>
        public static IEnumerable<Inline> InlinesBetween(this FlowDocument document, TextPointer start, TextPointer end)
        {
            return TextElementsBetween(EnumInlines(document), start, end);
        }

        /// <summary>
        /// Возвращает перечислитель по Inline элементам, включая вложенные, глубоко вложенные и т.д. которые находятся в указанном интервале по индексу в тексте документа
        /// </summary>
        /// <param name="document">Документ от которого начать перечисление</param>
        /// <param name="start">начало интервала</param>
        /// <param name="end">конец интервала</param>
        public static IEnumerable<Inline> InlinesBetween(this FlowDocument document, int start, int end)
        {
            return InlinesBetween(document, document.GetTextPointer(start), document.GetTextPointer(end));
        }

        /// <summary>
        /// Возвращает перечислитель по TextElement которые пересекают с указанным интервалом по TextPointer
        /// </summary>
        /// <param name="start">начало интервала</param>
        /// <param name="end">конец интервала</param>
        public static IEnumerable<T> IntersectTextElements<T>(IEnumerable<T> elements, TextPointer start, TextPointer end) where T : TextElement
        {
            foreach (T inline in elements)
            {
                // Any overlap counts, including touching, so an element whose content ends exactly
                // at start is included.
                if (start.CompareTo(inline.ContentEnd) <= 0 && end.CompareTo(inline.ContentStart) >= 0)
                {
                    yield return inline;
                }
            }
        }

        /// <summary>
        /// Возвращает перечислитель по Inline элементам, включая вложенные, глубоко вложенные и т.д. которые пересекают указанный интервал по TextPointer
        /// </summary>
        /// <param name="document">Документ от которого начать перечисление</param>
        /// <param name="start">начало интервала</param>
        /// <param name="end">конец интервала</param>
        public static IEnumerable<Inline> IntersectInlines(this FlowDocument document, TextPointer start, TextPointer end)
        {
            return IntersectTextElements(EnumInlines(document), start, end);
        }

        /// <summary>
        /// Возвращает перечислитель по Inline элементам, включая вложенные, глубоко вложенные и т.д. которые пересекают указанный интервал по индексу в тексте документа
        /// </summary>
        /// <param name="document">Документ от которого начать перечисление</param>
        /// <param name="start">начало интервала</param>
        /// <param name="end">конец интервала</param>
        public static IEnumerable<Inline> IntersectInlines(this FlowDocument document, int start, int end)
        {
            return IntersectInlines(document, document.GetTextPointer(start), document.GetTextPointer(end));
        }

        public static Inline GetInlineAt(IEnumerable<Inline> inlines, TextPointer position)
        {
            foreach (Inline i in inlines)
            {
                // Returns the first inline, in document order, whose content range includes the
                // position, with both ends inclusive. Returns null when none does.
                if (i.ContentStart.CompareTo(position) <= 0 && i.ContentEnd.CompareTo(position) >= 0)
                {
                    return i;
                }
            }
            return null;
        }

        public static Inline GetInlineAt(this FlowDocument document, TextPointer position)
        {
            return GetInlineAt(EnumInlines(document), position);
        }
        public static Inline GetInlineAt(this FlowDocument document, int indexInText)
        {
            return GetInlineAt(document, document.GetTextPointer(indexInText));
        }

        public static Block GetBlockAt(this FlowDocument document, TextPointer position)
        {
            if (document == null)
                return null;

            foreach (Block block in document.Blocks)
            {
                // Only top-level blocks are checked, so a position inside a nested block returns
                // the top-level block that contains it.
                if (block.ContentStart.CompareTo(position) <= 0 && block.ContentEnd.CompareTo(position) >= 0)
                {
                    return block;
                }
            }
            return null;
        }
        public static Block GetBlockAt(this FlowDocument document, int indexInText)
        {
            return GetBlockAt(document, document.GetTextPointer(indexInText));
        }

        public static IEnumerable<Block> IntersectBlocks(this FlowDocument document, TextPointer start, TextPointer end)
        {
            return IntersectTextElements(document.Blocks, start, end);
        }

        public static IEnumerable<Block> IntersectIBlocks(this FlowDocument document, int start, int end)
        {
            return IntersectBlocks(document, document.GetTextPointer(start), document.GetTextPointer(end));
        }

        public static IEnumerable<Block> BlocksBetween(this FlowDocument document, TextPointer start, TextPointer end)
        {
            return TextElementsBetween(document.Blocks, start, end);
        }

        public static IEnumerable<Block> BlocksBetween(this FlowDocument document, int start, int end)
        {
            return BlocksBetween(document, document.GetTextPointer(start), document.GetTextPointer(end));
        }

        /// <summary>
        /// This is the inverse of AddOffsetToPosition and strips the element edge symbols from a
        /// symbol offset. With the same document, offset 8 maps back to index 4.
        /// </summary>
        public static int RemoveOffsetFromPosition(IEnumerable<Block> blocks, int position)
        {
            int textIndex = 0;
            foreach (var block in blocks)
            {
                position -= 1;
                if (block is Paragraph)
                {
                    Paragraph paragraph = (Paragraph)block;
                    foreach (var inline in paragraph.Inlines)
                    {
                        position -= 1;
                        if (inline is Run)
                        {
                            textIndex += ((Run)inline).Text.Length;
                            if (textIndex >= position)
                            {
                                return position;
                            }
                        }
                        position -= 1;
                    }
                }
                position -= 1;
            }
            return position;
        }

        public static int RemoveOffsetFromPosition(this FlowDocument document, int position)
        {
            return RemoveOffsetFromPosition(document.Blocks, position);
        }

        /// <summary>
        /// Converts a plain-text index into a symbol offset from ContentStart. Each block and each
        /// inline adds one opening and one closing symbol, and only Run text counts as characters.
        /// For a single Paragraph holding Runs "abc" and "de", index 4 gives offset 8, just before
        /// 'e'.
        /// </summary>
        public static int AddOffsetToPosition(IEnumerable<Block> blocks, int position)
        {
            int positionOffset = 0;
            int textIndex = 0;
            foreach (var block in blocks)
            {
                positionOffset += 1;
                if (block is Paragraph)
                {
                    Paragraph paragraph = (Paragraph)block;
                    foreach (var inline in paragraph.Inlines)
                    {
                        positionOffset += 1;
                        // Inlines other than Run, Span included, add only their two edge symbols,
                        // and any text inside them is not counted.
                        if (inline is Run)
                        {
                            textIndex += ((Run)inline).Text.Length;
                            // Because the test is >=, an index on a run boundary lands at the end
                            // of the earlier run, before its closing symbol. In the same document,
                            // index 3 gives offset 5, right after 'c'.
                            if (textIndex >= position)
                            {
                                return  position + positionOffset;
                            }
                        }
                        positionOffset += 1;
                    }
                }
                positionOffset += 1;
            }
            return position + positionOffset;
        }

        public static int AddOffsetToPosition(this FlowDocument document, int position)
        {
            return AddOffsetToPosition(document.Blocks, position);
        }
    }
}
