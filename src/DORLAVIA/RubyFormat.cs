/*
 * Formats a ruby amount for display: under 10,000 it is shown as is, under ten million as whole
 * thousands plus K (25999 gives 25K), otherwise as whole millions plus M.
 */
using UnityEngine;

namespace DORLAVIA {
    public class RubyFormat {
        public static string GetRubyFormat(int ruby) {
            if (ruby < 1000) {
                return ruby.ToString();
            } else if (ruby < 10 * 1000) {
                return ruby.ToString();
            } else if (ruby < 10 * 1000 * 1000) {
                return (ruby / 1000).ToString()+"K";
            } else {
                return (ruby / (1000 * 1000)).ToString()+"M";
            }
        }
    }
}
