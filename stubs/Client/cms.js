/* Stand-in for the portal client library: see README. */
