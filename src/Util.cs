/*
 * Provides a shared random generator, an in-place Fisher–Yates shuffle extension for lists, and an
 * arithmetic evaluator. The evaluator rewrites +, -, *, / and % as XPath operators and evaluates
 * the result with XPathNavigator.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Text.RegularExpressions;

public static class Util {

    private static System.Random Random = new System.Random();

    public static void Shuffle<T>(this IList<T> list) {
        int n = list.Count;
        while (n > 1) {
            n--;
            // k falls in 0..n, so each element can also stay in place.
            int k = Random.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    public static double Evaluate(string expression) {
        var document = new System.Xml.XPath.XPathDocument(new System.IO.StringReader("<r/>"));

        var navigator = document.CreateNavigator();

        var expr = expression;
        // Puts spaces around + - * so XPath reads a minus as an operator rather than part of a
        // name. "/" becomes div and "%" becomes mod, so "7/2" evaluates as "7 div 2" = 3.5.
        expr = new Regex(@"([\+\-\*])").Replace(expr, " ${1} ");
        expr = expr.Replace("/", " div ").Replace("%", " mod ");

        return (double)navigator.Evaluate(string.Format("number({0})", expr));
    }
}
